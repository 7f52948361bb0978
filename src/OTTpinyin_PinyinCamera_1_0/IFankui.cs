/*
 * Two index-taking callbacks, one for a true outcome and one for false.
 */
namespace OTTpinyin_PinyinCamera_1_0
{
	public interface IFankui
	{
			void DoTrue(int _index);

			void DoFalse(int _index);
	}
}
