using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The two-player mode's QR code panel, which this TV build adapts away: the games find it under
	/// Canvas1/Adaptors and it stays hidden. Its children: 0 holds the code's RawImage, 2 the
	/// address Text, 4 the button that switches the address.
	/// </summary>
	public class QRCodePanel : MonoBehaviour
	{
	}
}
