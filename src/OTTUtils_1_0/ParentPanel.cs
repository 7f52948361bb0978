using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The parent's panel of the two-player mode, which this TV build adapts away: the games find
	/// it under Canvas1/Adaptors and it stays hidden.
	/// </summary>
	public class ParentPanel : MonoBehaviour
	{
		public EmbeddedWebServer _ews;
	}
}
