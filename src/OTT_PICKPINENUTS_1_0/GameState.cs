/*
 * Three game phases with explicit values 0 to 2: IntoScreen, PlayGame, OutScreen.
 */
namespace OTT_PICKPINENUTS_1_0
{
	public enum GameState
	{
		IntoScreen = 0,
		PlayGame = 1,
		OutScreen = 2
	}
}
