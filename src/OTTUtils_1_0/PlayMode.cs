using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The play-mode switch of the two-player mode, which this TV build adapts away: the games find
	/// it under Canvas1/Adaptors and every game is played in single mode.
	/// </summary>
	public class PlayMode : MonoBehaviour
	{
		/// <summary>
		/// A game that a paired phone could drive; nothing drives it on this build.
		/// </summary>
		public interface DoubleMode
		{
		}
	}
}
