using UnityEngine;

/// <summary>
/// A bullet kept in CollisionMap.
/// </summary>
public class MapItem
{
    /// <summary>
    /// GetInstanceID() of the player the bullet belongs to; it never hits that player.
    /// </summary>
    public int ownerID;
    public Transform itemTransform;
}
