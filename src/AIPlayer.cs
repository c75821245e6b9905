/// <summary>
/// Another player of the arena.
/// </summary>
public class AIPlayer : Player
{
    protected void Awake()
    {
        isMyPlayer = false;
    }
}
