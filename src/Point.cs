using UnityEngine;

/// <summary>
/// One recorded head position of a Path.
/// </summary>
public class Point
{
    public Vector2 position;

    /// <summary>
    /// The next older point, or null for the oldest.
    /// </summary>
    public Point nextPoint;
}
