/// <summary>
/// Two targets with explicit values: YiDong is 0, OTT is 1.
/// </summary>
public enum Target_Duan
{
	YiDong = 0,
	OTT = 1
}
