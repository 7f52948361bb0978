/*
 * Contract for objects attached to a MultiInputHelper, with activation and cursor-visibility
 * queries.
 */
namespace OTTUtils_1_0
{
	public interface ICursorNavi
	{
		void OnAttach(MultiInputHelper mih);

		void OnDetach();
		void SetActive(bool is_active);
		bool IsCursorVisible();
	}
}
