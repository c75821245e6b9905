using System.Linq;
using UnityEngine;

/// <summary>
/// Ranks the own player among all players by score while the round runs, keeping its best rank.
/// </summary>
public class LeaderBoard : MonoBehaviour
{
    /// <summary>
    /// 1 is the highest score; StartGame sets AI_COUNT + 1, the last place.
    /// </summary>
    public int playerBestRank;

    protected void Update()
    {
        if (!GameManager.Instance.gameState.Equals(GameState.STARTED)) {
            return;
        }

        var players = GameManager.Instance.players;
        var myScore = players.First(player => player.IsMyPlayer()).GetScore();
        var rank = 1 + players.Count(player => player.GetScore() > myScore);
        if (rank < playerBestRank) {
            playerBestRank = rank;
        }
    }
}
