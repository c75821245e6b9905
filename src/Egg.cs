using System;
using UnityEngine;

/// <summary>
/// An egg that players can enter; its child "Core" (tag "Core") is the core. The player that
/// reaches the core takes the egg, and the egg fires its bullets.
/// </summary>
public class Egg : MonoBehaviour
{
    /// <summary>
    /// 0 while free, 1 while players are inside, 2 once taken: a taken egg can't be entered again.
    /// </summary>
    public int eggState = 0;
    private int playersInside = 0;

    private readonly int BULLET_COUNT = 8;
    private readonly float BULLET_DISTANCE = 1.5f;

    public void aPlayerEnteringEgg() {
        playersInside++;
        updateEggState();
    }

    public void aPlayerLeavingTheEgg() {
        if (playersInside > 0) {
            playersInside--;
        }
        updateEggState();
    }

    private void updateEggState() {
        if (eggState != 2) {
            eggState = playersInside > 0 ? 1 : 0;
        }
    }

    /// <summary>
    /// The egg is taken by the player and fires: one bullet each 45 degrees, BULLET_DISTANCE from
    /// its centre, each owned by that player.
    /// </summary>
    public void AssignToPlayer(Player player) {
        eggState = 2;
        for (int i = 0; i < BULLET_COUNT; i++) {
            double angle = i * 2 * Math.PI / BULLET_COUNT;
            var bullet = new GameObject("Bullet");
            bullet.transform.position = transform.position + new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0) * BULLET_DISTANCE;
            CollisionMap.Instance.addMapItem(new MapItem { ownerID = player.GetInstanceID(), itemTransform = bullet.transform });
        }
    }
}
