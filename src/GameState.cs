/// <summary>
/// Lists the game states, covering battle outcomes, startup, the splash screen and the Live2D view.
/// </summary>
public enum GameState
{
	Battling, WinBattle, LoseBattle, QuitBattle, Started, Live2DView, SplashScreen,
}
