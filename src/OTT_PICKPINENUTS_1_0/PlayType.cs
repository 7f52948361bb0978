/*
 * Two play modes, Own and Together, with explicit values 0 and 1.
 */
namespace OTT_PICKPINENUTS_1_0
{
	public enum PlayType
	{
		Own = 0,
		Together = 1
	}
}
