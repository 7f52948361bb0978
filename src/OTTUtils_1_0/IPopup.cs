/*
 * Popup contract with show and hide hooks, a priority, and a back-blocking query.
 */
namespace OTTUtils_1_0
{
	public interface IPopup
	{
		void OnShow();
		void OnHide(string reason);
		int GetPriority();
		bool PreventBack();
	}
}
