using UnityEngine;

/// <summary>
/// One part of a player's body: index 0 of Player.bodyParts is the head itself, the others are the
/// spawned tail parts placed along the head's path.
/// </summary>
public class TailPart
{
    public Player player;
    public GameObject gameObject;
    public Transform myTransform;
    public Vector2 Position;
    public SpriteRenderer spriteRenderer;
}

// Player.cs names this namespace in a using and calls nothing from it.
namespace Extensions
{
}
