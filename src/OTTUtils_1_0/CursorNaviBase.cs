using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// Base of the cursor navigators: holds the input helper given by OnAttach, whether this navi
	/// is the active one, and whether it wants the cursor shown.
	/// </summary>
	public class CursorNaviBase : MonoBehaviour, ICursorNavi
	{
		protected bool _is_active;
		protected MultiInputHelper _mih;
		bool _cursor_visible;

		public virtual void OnAttach(MultiInputHelper mih)
		{
			_mih = mih;
		}

		public virtual void OnDetach()
		{
			_mih = null;
			_is_active = false;
		}

		public virtual void SetActive(bool is_active)
		{
			_is_active = is_active;
		}

		public bool IsCursorVisible()
		{
			return _cursor_visible;
		}

		public void ShowCursor()
		{
			_cursor_visible = true;
			if (_mih)
			{
				_mih.SyncCursor();
			}
		}

		/// 隐藏光标；delay 秒后再同步光标的显示
		public void HideCursor(float delay = 0)
		{
			_cursor_visible = false;
			if (_mih)
			{
				_mih.SyncCursor(delay);
			}
		}
	}
}
