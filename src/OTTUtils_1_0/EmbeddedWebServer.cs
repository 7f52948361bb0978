using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The phone page server of the two-player mode, which this TV build adapts away: no server
	/// runs. It keeps the description of the buttons that a game offers the phone.
	/// </summary>
	public class EmbeddedWebServer : MonoBehaviour
	{
		public class ButtonsConfig
		{
			public ButtonInfo[] buttons;
		}

		public class ButtonInfo
		{
			public string type;
			public string url;
			public string op;
		}
	}
}
