using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The navi PopupManager gives a popup that has none: it takes input over from whatever is
	/// under the popup and shows no cursor.
	/// </summary>
	public class DummyNavi : CursorNaviBase
	{
	}
}
