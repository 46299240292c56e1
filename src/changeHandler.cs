/// <summary>
/// Listener of GameManager.handler, called with each new game state.
/// </summary>
public delegate void changeHandler(GameState state);
