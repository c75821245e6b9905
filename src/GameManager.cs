using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The round: its state, the players and eggs of the scene, spawn positions and attacks on tails.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public GameState gameState = GameState.READY;
    public LeaderBoard leaderBoard;

    /// <summary>
    /// How many other players the scene holds.
    /// </summary>
    public int AI_COUNT;

    /// <summary>
    /// Every player of the scene, the own one too.
    /// </summary>
    public List<Player> players = new List<Player>();
    public List<Egg> eggs = new List<Egg>();

    private int nextCharacterType = 0;

    protected void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The play button: starts a round, a new one after the own player died too.
    /// </summary>
    public void StartGame() {
        leaderBoard.playerBestRank = AI_COUNT + 1;
        foreach (var player in players) {
            player.init();
        }
        gameState = GameState.STARTED;
        UIManager.Instance.SetInGamePanel(true);
    }

    /// <summary>
    /// A random point of the field (0 to 100 on x and y) drawn up to tries times until no player's
    /// body part lies within clearance units of it; else the last draw.
    /// </summary>
    public Vector3 getARandomEmptyPosition(int clearance, int tries) {
        var position = Vector3.zero;
        for (int i = 0; i < tries; i++) {
            position = new Vector3(UnityEngine.Random.Range(0f, 100f), UnityEngine.Random.Range(0f, 100f), 0);
            if (!players.Any(player => player.bodyParts != null && player.bodyParts.Any(part => (part.myTransform.position - position).magnitude < clearance))) {
                break;
            }
        }
        return position;
    }

    /// <summary>
    /// The character types in turn, one a call.
    /// </summary>
    public CharacterType getNextCharacterTypeToGenerate() {
        var characterTypes = Enum.GetValues<CharacterType>();
        return characterTypes[nextCharacterType++ % characterTypes.Length];
    }

    public void MoveCollectableToRandomPosition(GameObject collectable) {
        collectable.transform.position = getARandomEmptyPosition(1, 3);
    }

    public bool isAnEggFiring() {
        return eggs.Any(egg => egg.eggState == 2);
    }

    /// <summary>
    /// Hits the first other attackable player with a tail part within 1 unit of the attacker:
    /// returns 2 when that killed it, 1 when not, 0 when nothing was in reach.
    /// </summary>
    public int attackNearByTails(Player attacker) {
        foreach (var player in players) {
            if (player == attacker || !player.isAttackable()) {
                continue;
            }
            if (player.bodyParts.Skip(1).Any(part => (part.Position - (Vector2)attacker.transform.position).magnitude <= 1)) {
                player.lastHitDateTime = DateTime.Now;
                return player.decreaseLife(attacker.attack) ? 2 : 1;
            }
        }
        return 0;
    }
}
