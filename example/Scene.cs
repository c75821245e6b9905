/*
 * Builds in code the objects a Unity scene would load and stands in for the engine's loop. Objects
 * made through add are kept in order in a list, and send delivers a message to each of them;
 * objects made through child are left out and never get messages. Build wires the managers, UI,
 * players, egg and collectables. It then sends Awake to all, then Start to all, and only after
 * that places the collectables; Frame runs FixedUpdate before Update.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity's part: what the scene would load, built as objects, and the frames the engine would run.
/// The sprites are blank placeholders.
/// </summary>
public class Scene
{
    private static readonly string[] CollectableTags = { "Life", "Skill", "Attack", "LifePowerup", "AttackPowerup", "SkillPowerup" };

    private readonly List<GameObject> objects = new List<GameObject>();
    private GameManager gameManager;
    public readonly List<GameObject> collectables = new List<GameObject>();
    public UIManager uiManager;
    public Player player;
    public Egg egg;

    private GameObject add(string name, string tag = "Untagged") {
        var gameObject = new GameObject(name) { tag = tag };
        objects.Add(gameObject);
        return gameObject;
    }

    /// <summary>
    /// The child is not put in objects, so its components never get send's messages; they are
    /// reached only through the fields they are stored in.
    /// </summary>
    private static GameObject child(GameObject parent, string name) {
        var gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent.transform);
        return gameObject;
    }

    private static Text text(GameObject parent, string name) {
        return child(parent, name).AddComponent<Text>();
    }

    /// <summary>
    /// Builds the scene with the own player and aiCount other players, then sends Awake and Start.
    /// </summary>
    public static Scene Build(int aiCount = 4) {
        var scene = new Scene();
        // Camera.main is a plain static field here, so it has to be set by hand.
        Camera.main = scene.add("Main Camera").AddComponent<Camera>();

        var managers = scene.add("GameManager");
        scene.gameManager = managers.AddComponent<GameManager>();
        scene.gameManager.leaderBoard = managers.AddComponent<LeaderBoard>();
        // AI_COUNT must match aiCount: StartGame takes AI_COUNT + 1 as the last rank.
        scene.gameManager.AI_COUNT = aiCount;
        scene.add("CollisionMap").AddComponent<CollisionMap>();

        var ui = scene.add("UIManager");
        scene.uiManager = ui.AddComponent<UIManager>();
        scene.uiManager.inGamePanel = child(ui, "InGamePanel");
        scene.uiManager.endPanel = child(ui, "EndPanel");
        scene.uiManager.scoreText = text(scene.uiManager.inGamePanel, "Score");
        scene.uiManager.lifePowerText = text(scene.uiManager.inGamePanel, "Life");
        scene.uiManager.attackPowerText = text(scene.uiManager.inGamePanel, "Attack");
        scene.uiManager.skillPowerText = text(scene.uiManager.inGamePanel, "Skill");
        scene.uiManager.specialPowerText = text(scene.uiManager.inGamePanel, "Special");
        // Eight texts, the count that Program's labels and the order documented on endPanelTexts
        // expect.
        scene.uiManager.endPanelTexts = Enumerable.Range(0, 8).Select(i => text(scene.uiManager.endPanel, "EndText" + i)).ToArray();
        scene.uiManager.endPanel.SetActive(false);

        // i runs to aiCount inclusive, so there are aiCount + 1 players: with the default 4 that
        // is five, the own Player at index 0, then AIPlayer1 to AIPlayer4.
        for (int i = 0; i <= aiCount; i++) {
            var player = i == 0 ? scene.addPlayer<Player>("Player") : scene.addPlayer<AIPlayer>("AIPlayer" + i);
            scene.gameManager.players.Add(player);
        }
        scene.player = scene.gameManager.players[0];
        scene.player.specialPowerButtonImage = child(ui, "SpecialPowerButton").AddComponent<Image>();

        var eggObject = scene.add("Egg", "Egg");
        var core = child(eggObject, "Core");
        core.tag = "Core";
        // Transform keeps world positions only, so the core is set by hand to the egg's point,
        // drawn from 20 to 80 on each axis.
        eggObject.transform.position = core.transform.position = new Vector3(Random.Range(20f, 80f), Random.Range(20f, 80f), 0);
        eggObject.AddComponent<CircleCollider2D>();
        core.AddComponent<CircleCollider2D>();
        scene.egg = eggObject.AddComponent<Egg>();
        scene.gameManager.eggs.Add(scene.egg);
        foreach (var tag in CollectableTags) {
            // Each collectable's name and tag are the same string from CollectableTags.
            var collectable = scene.add(tag, tag);
            collectable.AddComponent<CircleCollider2D>();
            scene.collectables.Add(collectable);
        }

        // Every Awake comes before any Start, so the Instance fields set in Awake exist when Start
        // runs; objects are visited in the order they were added.
        scene.send("Awake");
        scene.send("Start");
        // After Start, each collectable moves to a point drawn up to 3 times to lie at least 1
        // unit from every body part.
        scene.collectables.ForEach(scene.gameManager.MoveCollectableToRandomPosition);
        return scene;
    }

    private T addPlayer<T>(string name) where T : Player, new() {
        var gameObject = add(name);
        gameObject.AddComponent<SpriteRenderer>();
        // With drag 5 and deltaTime 0.02, each AddForce step keeps 1 - 5 × 0.02 = 0.9 of the
        // velocity.
        gameObject.AddComponent<Rigidbody2D>().drag = 5;
        gameObject.AddComponent<CircleCollider2D>();
        child(gameObject, "power_up_aura").AddComponent<SpriteRenderer>();
        var player = gameObject.AddComponent<T>();
        // This sets the component's own name, which here is separate from the GameObject's name
        // given to add.
        player.name = name;
        player.nameTxt = text(gameObject, "Name");
        player.scoutSpriteAnim = child(gameObject, "ScoutAnim");
        player.soldierSpriteAnim = child(gameObject, "SoldierAnim");
        player.tankSpriteAnim = child(gameObject, "TankAnim");
        player.clusterSpriteAnim = child(gameObject, "ClusterAnim");
        player.ghostSpriteAnim = child(gameObject, "GhostAnim");
        player.scoutSprite = new Sprite { name = "scout" };
        player.soldierSprite = new Sprite { name = "soldier" };
        player.tankSprite = new Sprite { name = "tank" };
        player.clusterSprite = new Sprite { name = "cluster" };
        player.ghostSprite = new Sprite { name = "ghost" };
        player.power_up_aura_hayat = new Sprite { name = "life aura" };
        player.power_up_aura_saldiri = new Sprite { name = "attack aura" };
        player.power_up_aura_beceri = new Sprite { name = "skill aura" };
        player.colorScout = new Color(0.3f, 0.8f, 0.3f);
        player.colorSoldier = new Color(0.3f, 0.5f, 1f);
        player.colorTank = new Color(0.6f, 0.4f, 0.2f);
        player.colorCluster = new Color(1f, 0.8f, 0.2f);
        player.colorGhost = new Color(0.8f, 0.8f, 0.9f);

        // The body prefab is made with new, not add, so it sits in no list and gets no messages;
        // copies made from it by Instantiate carry its SpriteRenderer and its "life" child.
        player.bodyPrefab = new GameObject("Body");
        player.bodyPrefab.AddComponent<SpriteRenderer>();
        child(player.bodyPrefab, "life").AddComponent<SpriteRenderer>();
        return player;
    }

    private void send(string methodName, object value = null) {
        // value is passed only to methods that take a parameter; parameterless ones such as Awake
        // get none.
        objects.ForEach(gameObject => gameObject.SendMessage(methodName, value));
    }

    /// <summary>
    /// One frame: the physics step, then the frame's update, to every object.
    /// </summary>
    public void Frame() {
        // FixedUpdate reaches every object before any object gets Update.
        send("FixedUpdate");
        send("Update");
    }
}
