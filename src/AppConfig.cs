/*
 * Holds app-wide constants and static settings that can change at runtime: the app tag and
 * version, the target platform and build-type switches, scene and lesson indices, the current
 * order id, a product lookup for orders, and asset-bundle paths. GetProductInfo and
 * GetBundleFilters build new collections on every call instead of caching them. They read the
 * static fields as they stand at call time, so their results follow any later reassignment.
 */
using System;
using System.Collections.Generic;
using static FenlaBex.Tools;

public static class AppConfig {
    //-----------------------------------------------------------------------
    //-- APP配置
    public const string Tag = "OTT4";			//-- APP标识，小写字母和数字组成
    public const string Name = "万趣AI学习";	//-- APP名称，汉字、英文、数字、符号都可以包含
    public const string oneYear = "一年大礼包";
    public class OrderInfo
    {
        public string product_name;
        public int amount;
        public string channel_name;
        public string other_info;
        public string app_name;
    }
    //-- APP版本，"主版本.次版本.小版本.编译号"，编译号：设置为"0"时每次编译都会对版本号自增
    public static string Version = "1.0.2";
    //-- 目标平台设置
    public static TargetPlatform targetPlatform = TargetPlatform.Mi;
    //-- 断别设置
    public static Target_Duan target_duan = Target_Duan.OTT;
    //-- 断点
    public static bool is_yichang = false;
    //-- 广告
    public static bool is_logo = true;
    public static bool is_login = false;

    public static int unit_index = -1;
    public static bool isTiaoScene = false;
    public static bool isTiaoScene1 = false;

    public static int ke_index = 0;

    public static string current_order_id = "";

    /// <summary>
    /// True only while targetPlatform is HengXin; because it reads the static field, a later change
    /// to targetPlatform changes the answer.
    /// </summary>
    public static bool NoShop()
    {
        return targetPlatform == TargetPlatform.HengXin;
    }

    public static OrderInfo GetProductInfo(string productName, string chanel)
    {
        // Rebuilt on each call, so every caller gets fresh OrderInfo objects it can modify without
        // affecting later calls.
        Dictionary<string, OrderInfo> dic = new Dictionary<string, OrderInfo>();
        dic.Add("OTT4_1", new OrderInfo
        {
            product_name = "万趣AI学习29元/一个月",
            amount = 1,
            other_info = ""
        });
        dic.Add("OTT4_2", new OrderInfo
        {
            product_name = "万趣AI学习69元/三个月",
            amount = 1,
            other_info = ""
        });
        // Only the keys OTT4_1 and OTT4_2 exist; any other productName makes the indexer throw
        // KeyNotFoundException.
        return dic[productName];
    }

    //-----------------------------------------------------------------------
    //-- 资源根目录

    public const string c_scene_bundle_prefix = "OTT4/v1.0.1/scene/"; //-- 场景AB和资源AB共用一个资源服务器URL
    public const string c_res_bundle_prefix = "OTT4/v1.0.1/res/"; //-- 场景AB和资源AB共用一个资源服务器URL

    //-- 需要的资源AB列表
    public static List<string> EssentialBundles = new List<string> { "OTT4/v1.0.1/scene/RootScene.scene", "OTT4/v1.0.1/res/common.ab" };

    //-----------------------------------------------------------------------
    //-- 设置BundleFilter
    public static List<BundleFilter> GetBundleFilters() {
        List<BundleFilter> bundle_filters = new List<BundleFilter>();
        // Any non-OTT build gets an empty filter list.
        if (target_duan != Target_Duan.OTT)
        {
            return bundle_filters;
        }
        // Routes bundles under common/ to a local file, for example
        // <temporaryCachePath>/OTT4/v1.0.1/res/common.ab, the same path as the second essential
        // bundle.
        bundle_filters.Add(new BundleFilter {
            prefix = "common/",
            store_type = BundleFilter.StoreType.LocalFile,
            url = UnityEngine.Application.temporaryCachePath + "/" + c_res_bundle_prefix + "common.ab",
        });
        return bundle_filters;
    }
    public static string productname = Name;
}
