using UnityEngine;

namespace OTTUtils_1_0
{
	/// <summary>
	/// The play-mode switch of the two-player mode, which this TV build adapts away: the games find
	/// it under Canvas1/Adaptors and every game is played in single mode, so no phone joins and
	/// nothing is sent to one.
	/// </summary>
	public class PlayMode : MonoBehaviour
	{
		/// The game whose mode the switch drives; it stays in single mode here.
		public void Bind(global::PlayMode.DoubleMode game)
		{
		}

		/// The page the phone opens; no phone joins here.
		public void SetIndex(string page)
		{
		}

		/// Sends the phone its choices (json); no phone joins here.
		public void PushEvent(string json)
		{
		}

		/// Tells the phone to ask the next question; no phone joins here.
		public void WaitQuestion()
		{
		}
	}
}
