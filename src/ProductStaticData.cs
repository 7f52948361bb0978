/// <summary>
/// Shared mutable defaults read by the order calls. app_id starts null while the others are
/// strings, so readers must handle null.
/// </summary>
public static class ProductStaticData
{

    /// <summary>
    /// 商品名称
    /// </summary>
    public static string product_Name = "晨星AI学习";

    /// <summary>
    /// 商品描述
    /// </summary>
    public static string order_Desc = "晨星AI学习礼包";
    /// <summary>
    /// 商品id(飞象平台)
    /// </summary>
    public static string productID = "";
    /// <summary>
    /// 额外数据
    /// </summary>
    public static string extra_Data = "";

    /// <summary>
    /// 订单流水01
    /// </summary>
    public static string order_serial_01 = "";
    /// <summary>
    /// 订单流水02
    /// </summary>
    public static string order_serial_02 = "";
    /// <summary>
    /// 海信应用ID
    /// </summary>
    public static string app_id = null;
    
}
