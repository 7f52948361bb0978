using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The web server of the two-player mode, which this TV build adapts away: no phone joins, so
	/// no message arrives on _simple_handler and pushed events reach no one.
	/// </summary>
	public class EmbeddedWebServer : MonoBehaviour
	{
		/// A message from the phone; null when a phone has scanned the QR code.
		public UnityEvent<string> _simple_handler = new UnityEvent<string>();

		public class ButtonsConfig
		{
			public string style;
			public ButtonInfo[] buttons;
		}

		public class ButtonInfo
		{
			public string name;
			public string op;
		}

		/// Sends the JSON to the phone's page; with no phone there is no one to send it to.
		public void pushEvent(string json)
		{
		}
	}
}
