/// <summary>
/// READY is the starting value; STARTED, set by StartGame, is the only state in which LeaderBoard
/// ranks players and Program's loop goes on.
/// </summary>
public enum GameState
{
    READY,
    STARTED
}
