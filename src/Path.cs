using UnityEngine;

/// <summary>
/// The head's recorded positions, newest first, that the tail parts are placed along.
/// </summary>
public class Path
{
    public Point head;

    public void addPointToHead(Vector2 position) {
        head = new Point { position = position, nextPoint = head };
    }

    /// <summary>
    /// Drops every point older than the given one, which stays.
    /// </summary>
    public void deletePoint(Point point) {
        point.nextPoint = null;
    }
}
