/// <summary>
/// Nineteen target platforms with explicit values 0 to 18, so reordering keeps numeric codes
/// stable.
/// </summary>
public enum TargetPlatform
{
	Mi = 0,
	Huan = 1,
	DangBei = 2,
	HuaWei = 3,
	HengXin = 4,
	JiMi = 5,
	Pilo = 6,
	HaiXin = 7,
	WeiLaiTV = 8,
	ChuangWei = 9,
	Apple = 10,
	ShaFa = 11,
	MengZhuangYuan = 12,
	TMall = 13,
	FengXing = 14,
	Lenovo = 15,
	KuKai = 16,
	KangJia = 17,
	ShengJian = 18
}
