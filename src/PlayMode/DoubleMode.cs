namespace PlayMode
{
	/// <summary>
	/// A game that can also be played with a parent's phone (the two-player mode). This TV build
	/// adapts that mode away: every game is played in single mode.
	/// </summary>
	public interface DoubleMode
	{
		/// 0: single mode; else the two-player mode.
		void OnModeChanged(int v);
		/// An op sent from the phone.
		void OnMessaged(string v);
		/// The phone has scanned the QR code and joined.
		void OnScanSucceed();
	}
}
