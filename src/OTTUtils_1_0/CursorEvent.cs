using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0
{
	/// <summary>
	/// Raised by a navigator when the cursor moves onto this menu item.
	/// </summary>
	public class CursorEvent : MonoBehaviour
	{
		public UnityEvent eventOnSelect = new UnityEvent();
	}
}
