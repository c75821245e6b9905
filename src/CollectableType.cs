/// <summary>
/// Kinds of collectable, with underlying values 0, 1 and 2 in this order.
/// </summary>
public enum CollectableType
{
    ATTACK,
    LIFE,
    SKILL
}
