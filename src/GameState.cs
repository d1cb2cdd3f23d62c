/// <summary>
/// The match's state; a fresh scene is in None.
/// </summary>
public enum GameState
{
    None,
    GameStart,
    GameWin,
    GameLoose
}
