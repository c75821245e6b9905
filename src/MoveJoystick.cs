using UnityEngine;

public class MoveJoystick
{
    /// <summary>
    /// The on-screen joystick's direction, set by the host's input.
    /// </summary>
    public static Vector2 direction;
}
