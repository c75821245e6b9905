/// <summary>
/// The five characters a player can be; GameManager hands them out in this order, starting again
/// after GHOST.
/// </summary>
public enum CharacterType
{
    SCOUT,
    SOLDIER,
    TANK,
    CLUSTER,
    GHOST
}
