using System;
using UnityEngine;
using UnityEngine.Events;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The two-player mode's web server, which the parent's phone joins by scanning a QR code. This
	/// TV build adapts that mode away: no server runs and no phone joins, so nothing is sent and
	/// _simple_handler never fires; the address and its code are not to be had.
	/// </summary>
	public class EmbeddedWebServer : MonoBehaviour
	{
		/// The buttons the phone page shows.
		public class ButtonsConfig
		{
			public string style;
			public ButtonInfo[] buttons;
		}

		/// One phone button: its label or image, and the op it sends back.
		public class ButtonInfo
		{
			public string name;
			public string type;
			public string url;
			public string op;
		}

		/// The ops the phone sends; a null op means it has just scanned the code.
		public UnityEvent<string> _simple_handler = new UnityEvent<string>();

		/// Sends the phone page a ButtonsConfig (json).
		public void pushEvent(string json)
		{
		}

		public string[] GetIPs()
		{
			throw new NotSupportedException("No web server on this TV build");
		}

		public Texture2D GetQRCode(string ip)
		{
			throw new NotSupportedException("No web server on this TV build");
		}
	}
}
