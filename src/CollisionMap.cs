using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bullets in flight, kept in a grid of 1-unit cells so that a player looks only at those near it.
/// </summary>
public class CollisionMap : MonoBehaviour
{
    public static CollisionMap Instance;

    private readonly Dictionary<(int, int), List<MapItem>> cells = new Dictionary<(int, int), List<MapItem>>();

    protected void Awake()
    {
        Instance = this;
    }

    private static (int, int) cellOf(Vector2 position) {
        return (Mathf.FloorToInt(position.x), Mathf.FloorToInt(position.y));
    }

    public void addMapItem(MapItem item) {
        var cell = cellOf(item.itemTransform.position);
        if (!cells.TryGetValue(cell, out var items)) {
            items = new List<MapItem>();
            cells[cell] = items;
        }
        items.Add(item);
    }

    public void removeMapItem(MapItem item) {
        if (cells.TryGetValue(cellOf(item.itemTransform.position), out var items)) {
            items.Remove(item);
        }
    }

    /// <summary>
    /// Adds to into the list of each non-empty cell within range cells of the cell of position.
    /// </summary>
    public void GetNearbyBullets(Vector2 position, List<List<MapItem>> into, int range) {
        var (x, y) = cellOf(position);
        for (int i = x - range; i <= x + range; i++) {
            for (int j = y - range; j <= y + range; j++) {
                if (cells.TryGetValue((i, j), out var items) && items.Count > 0) {
                    into.Add(items);
                }
            }
        }
    }
}
