/// <summary>
/// States of the game, set through GameManager.SetGameState. The first one is the neutral state
/// that gameState holds before anything sets it.
/// </summary>
public enum GameState
{
    Splash,
    InitApp,
    Start,
    Tutorial,
    Play,
    Pause,
    LostLife,
    Over,
    Victory
}
