/*
 * Drives the game through xUnit facts: each test builds a scene with Scene.Build, starts a round
 * through start, then steps it with scene.Frame or by sending Update and trigger messages straight
 * to a player's GameObject. Private Player fields are read and written by reflection through get
 * and set, so a test can force a state such as a meter value or a protection flag and check what
 * follows. touch sends a trigger message carrying another object's Collider2D, so no physics world
 * is needed. GameManager.Instance, UIManager.Instance, CollisionMap.Instance,
 * MoveJoystick.direction and Items.bestScore are static, so each test first resets what it relies
 * on, and the order of calls inside a test matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// One class, so that the tests, which share the engine's and the game's statics, run one at a time.
/// </summary>
public class PlayerTests
{
    /// <summary>
    /// Builds a scene with aiCount AI players and starts a round for the chosen character type.
    /// </summary>
    private static Scene start(CharacterType characterType, int aiCount = 4) {
        var scene = Scene.Build(aiCount);
        // Clears the joystick direction left by an earlier test, so the head does not move on the
        // first frame unless the test sets a direction.
        MoveJoystick.direction = Vector2.zero;
        // The type is set before StartGame, because the assertions on the started round depend on
        // the chosen type.
        UIManager.Instance.selectedCharacterType = characterType;
        GameManager.Instance.StartGame();
        return scene;
    }

    /// <summary>
    /// Reads a private instance field of Player; a wrong name makes GetField return null and the
    /// call throw NullReferenceException.
    /// </summary>
    private static T get<T>(Player player, string field) {
        // The cast unboxes, so T must match the field's exact type (float for life, int for
        // score), or it throws InvalidCastException.
        return (T)typeof(Player).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
    }

    /// <summary>
    /// Writes a private instance field; the value must be boxed as the field's type, such as 50f
    /// for a float, or SetValue throws ArgumentException.
    /// </summary>
    private static void set(Player player, string field, object value) {
        typeof(Player).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(player, value);
    }

    /// <summary>
    /// Sends the message to every component on the player's GameObject, passing the other object's
    /// Collider2D as the collider it touched; pass OnTriggerExit2D to leave instead.
    /// </summary>
    private static void touch(Player player, GameObject other, string message = "OnTriggerEnter2D") {
        player.gameObject.SendMessage(message, other.GetComponent<Collider2D>());
    }

    /// <summary>
    /// Returns the first collectable with the tag; First throws InvalidOperationException if the
    /// scene has none.
    /// </summary>
    private static GameObject collectable(Scene scene, string tag) {
        return scene.collectables.First(collectable => collectable.tag == tag);
    }

    /// <summary>
    /// bodyParts holds TAIL_LENGTH + 1 entries and the tests read the tail from index 1 up, so
    /// index 1 is the first tail part they check.
    /// </summary>
    private static float tailScale(Player player, int index) {
        return player.bodyParts[index].myTransform.localScale.x;
    }

    [Fact]
    public void StartGameSetsUpEveryPlayerByItsCharacterType() {
        var scene = start(CharacterType.SOLDIER);

        var player = scene.player;
        Assert.Equal(3, player.attack);
        Assert.Equal(player.TAIL_LENGTH + 1, player.bodyParts.Count);
        Assert.Same(player.soldierSprite, player.GetComponent<SpriteRenderer>().sprite);
        Assert.True(player.soldierSpriteAnim.activeSelf);
        Assert.False(player.tankSpriteAnim.activeSelf);
        Assert.Equal(1.4f, tailScale(player, 1), 3);
        Assert.Equal(player.colorSoldier, player.bodyParts[1].myTransform.GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.Equal("5", scene.uiManager.lifePowerText.text);
        Assert.Equal("0", scene.uiManager.scoreText.text);
        Assert.Equal(GameState.STARTED, GameManager.Instance.gameState);

        // Skipping index 0 leaves the four AI players, which the test expects to receive scout,
        // soldier, tank and cluster in that order.
        var others = GameManager.Instance.players.Skip(1).ToList();
        Assert.Equal(new[] { others[0].scoutSprite, others[1].soldierSprite, others[2].tankSprite, others[3].clusterSprite },
            others.Select(other => other.GetComponent<SpriteRenderer>().sprite));
        Assert.All(others, other => Assert.InRange(other.GetScore(), 5, 24));
    }

    [Fact]
    public void TheJoystickTurnsTheHeadTheShorterWayAndMovesIt() {
        var scene = start(CharacterType.SOLDIER);
        var transform = scene.player.transform;
        // Moves the head away from the map's edges, so the clamp checked at the end does not
        // interfere earlier.
        transform.position = new Vector3(50, 50, 0);

        MoveJoystick.direction = new Vector2(1, 0);
        scene.Frame();
        Assert.Equal(0, transform.eulerAngles.z);
        Assert.True(transform.position.x > 50);

        // A turn from 0 to 270 degrees: the first frame gives 347, so the head turns 13 degrees a
        // frame the short way down; six more frames (347 - 78 = 269) would pass 270, so after ten
        // the test expects it to rest at 270.
        MoveJoystick.direction = new Vector2(0, -1);
        scene.Frame();
        Assert.Equal(347, transform.eulerAngles.z, 3);
        for (int i = 0; i < 10; i++) {
            scene.Frame();
        }
        Assert.Equal(270, transform.eulerAngles.z, 3);
        Assert.True(transform.position.y < 50);
        // The camera follows the head at a z offset of -10, and the name text sits one unit above
        // it.
        Assert.Equal(transform.position + new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.Equal(transform.position + new Vector3(0, 1, 0), scene.player.nameTxt.transform.position);

        // Puts the head 5 units past the top of the range the assertion allows, so one frame must
        // bring it back inside 0 to 100.5.
        transform.position = new Vector3(50, 105.5f, 0);
        scene.Frame();
        Assert.InRange(transform.position.y, 0, 100.5f);
    }

    [Fact]
    public void TheTailFollowsTheHeadsPathAtItsSpacing() {
        // With no AI players only the player moves, so the tail's path depends on the joystick
        // alone.
        var scene = start(CharacterType.SOLDIER, 0);
        var player = scene.player;
        MoveJoystick.direction = new Vector2(1, 0);
        for (int i = 0; i < 40; i++) {
            scene.Frame();
        }
        MoveJoystick.direction = new Vector2(0, 1);
        for (int i = 0; i < 12; i++) {
            scene.Frame();
        }

        var parts = player.bodyParts;
        for (int i = 2; i < parts.Count; i++) {
            // Each tail part stays 0.33 from the one before it, and its transform is kept at its
            // stored Position.
            Assert.Equal(0.33f, (parts[i].Position - parts[i - 1].Position).magnitude, 2);
            Assert.Equal(parts[i].Position, (Vector2)parts[i].myTransform.position);
        }
        // The bend: the front of the tail has turned up, its end is still on the first line.
        Assert.True(parts[1].Position.y > parts[parts.Count - 1].Position.y + 0.3f);
        // Counts the points of the path's linked list, which the test expects to hold at least one
        // point per body part but no more than 30.
        int points = 0;
        for (var point = player.currentPath.head; point != null; point = point.nextPoint) {
            points++;
        }
        Assert.InRange(points, parts.Count, 30);

        // After an attack power-up and two frames, the spacing from the third part on grows to
        // 0.45.
        touch(player, collectable(scene, "AttackPowerup"));
        scene.Frame();
        scene.Frame();
        Assert.Equal(0.45f, (parts[3].Position - parts[2].Position).magnitude, 2);
    }

    [Fact]
    public void PickupsRaiseTheStatByTheStepOfItsLevel() {
        var scene = start(CharacterType.SCOUT);
        var player = scene.player;
        var life = collectable(scene, "Life");
        var lifePosition = life.transform.position;
        set(player, "specialPowerValue", 50f);

        touch(player, life);
        touch(player, collectable(scene, "Skill"));
        touch(player, collectable(scene, "Attack"));

        // Each of the three pickups adds one to the score, and the Life pickup is moved somewhere
        // new rather than kept in place.
        Assert.Equal(3, player.GetScore());
        Assert.NotEqual(lifePosition, life.transform.position);
        Assert.Equal(5.0625f, get<float>(player, "life"));
        Assert.Equal(4.0625f, get<float>(player, "skill"));
        Assert.Equal(2.167f, player.attack, 4);
        Assert.Equal(55f, get<float>(player, "specialPowerValue"));
        Assert.Equal("3", scene.uiManager.scoreText.text);
        Assert.Equal("5.0625", scene.uiManager.lifePowerText.text);
        Assert.Equal("4.0625", scene.uiManager.skillPowerText.text);
        Assert.Equal("2.167", scene.uiManager.attackPowerText.text);

        // Taking 3.5 of the 5.0625 life leaves 1.5625, and the test expects only the first three
        // tail parts from index 2 on to stay visible.
        player.decreaseLife(3.5f);
        Assert.Equal(new[] { true, true, true, false, false },
            player.bodyParts.Skip(2).Select(part => part.spriteRenderer.enabled));
    }

    [Fact]
    public void PowerUpsShowTheirAuraAndEndAfterFiveSeconds() {
        var scene = start(CharacterType.SOLDIER);
        var player = scene.player;
        var aura = player.transform.Find("power_up_aura").GetComponent<SpriteRenderer>();
        // Saves the tail scales before the power-ups, to compare them once the effects end.
        var scales = Enumerable.Range(1, player.TAIL_LENGTH).Select(i => tailScale(player, i)).ToList();

        touch(player, collectable(scene, "AttackPowerup"));
        Assert.Same(player.power_up_aura_saldiri, aura.sprite);
        Assert.Equal(1.3f, player.transform.localScale.x);
        Assert.Equal(scales[0] + 0.3f, tailScale(player, 1), 3);
        touch(player, collectable(scene, "SkillPowerup"));
        // The aura sprite and special mode are checked only after an Update, which follows the
        // skill power-up.
        scene.player.gameObject.SendMessage("Update");
        Assert.Same(player.power_up_aura_beceri, aura.sprite);
        Assert.True(player.isInSpecialMode);
        Assert.Equal(100f, get<float>(player, "specialPowerValue"));

        // A real wall-clock wait 0.1 seconds past the five-second length of a power-up, so this
        // test takes over five seconds.
        Thread.Sleep(5100);
        // The life power-up begins after the others have run out, so the next Update ends attack
        // and skill while the player stays not attackable.
        touch(player, collectable(scene, "LifePowerup"));
        Assert.False(player.isAttackable());
        scene.player.gameObject.SendMessage("Update");

        Assert.Same(player.power_up_aura_hayat, aura.sprite);
        Assert.Equal(1f, player.transform.localScale.x);
        Assert.Equal(scales, Enumerable.Range(1, player.TAIL_LENGTH).Select(i => tailScale(player, i)));
        Assert.False(player.isInSpecialMode);
        Assert.InRange(get<float>(player, "specialPowerValue"), 10, 19.1f);
    }

    [Fact]
    public void SpecialModeRunsFastAndDrainsTheMeter() {
        var scene = start(CharacterType.SOLDIER);
        var player = scene.player;
        set(player, "specialPowerValue", 50f);
        scene.player.gameObject.SendMessage("Update");
        // One Update outside special mode adds 0.08 to the meter: 50 becomes 50.08.
        Assert.Equal(50.08f, get<float>(player, "specialPowerValue"), 3);

        // Special mode raises speed from 60 to 95 and turns the button red.
        player.goToSpecialMode();
        Assert.Equal(95f, get<float>(player, "speed"));
        Assert.Equal(new Color(255, 0, 0), player.specialPowerButtonImage.color);
        scene.player.gameObject.SendMessage("Update");
        // Inside special mode one Update drains 0.3: 50.08 becomes 49.78.
        Assert.Equal(49.78f, get<float>(player, "specialPowerValue"), 3);

        set(player, "specialPowerValue", 0.5f);
        // At that rate 0.5 survives one Update at 0.2, and the next Update ends special mode,
        // restoring speed 60 and a white button.
        scene.player.gameObject.SendMessage("Update");
        Assert.True(player.isInSpecialMode);
        scene.player.gameObject.SendMessage("Update");
        Assert.False(player.isInSpecialMode);
        Assert.Equal(60f, get<float>(player, "speed"));
        Assert.Equal(new Color(255, 255, 255), player.specialPowerButtonImage.color);
    }

    [Fact]
    public void AGhostInSpecialModeGoesThroughAndFadesOrHides() {
        var scene = start(CharacterType.GHOST, 5);
        var player = scene.player;
        // With five AI players the fifth one, at index 5, is a ghost, as the next assertion
        // checks.
        var other = GameManager.Instance.players[5];
        Assert.Same(other.ghostSprite, other.GetComponent<SpriteRenderer>().sprite);

        // A player's ghost goes through others as a trigger and fades to alpha 0.2, while an AI
        // ghost is hidden completely, name and animation included.
        player.goToSpecialMode();
        other.goToSpecialMode();
        Assert.True(player.GetComponent<CircleCollider2D>().isTrigger);
        Assert.Equal(0.2f, player.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0.2f, player.bodyParts[1].spriteRenderer.color.a);
        Assert.False(other.GetComponent<SpriteRenderer>().enabled);
        Assert.False(other.bodyParts[1].spriteRenderer.enabled);
        Assert.False(other.nameTxt.gameObject.activeSelf);
        Assert.False(other.ghostSpriteAnim.activeSelf);

        player.goBackFromSpecialMode();
        other.goBackFromSpecialMode();
        Assert.False(player.GetComponent<CircleCollider2D>().isTrigger);
        Assert.Equal(1f, player.bodyParts[1].spriteRenderer.color.a);
        Assert.True(other.bodyParts[1].spriteRenderer.enabled);
        Assert.True(other.nameTxt.gameObject.activeSelf);

        // Dying in special mode: the next round starts solid and fully seen.
        player.goToSpecialMode();
        // Dying while still in special mode; the next StartGame must undo the trigger and the
        // fade.
        player.decreaseLife(10);
        UIManager.Instance.selectedCharacterType = CharacterType.SOLDIER;
        GameManager.Instance.StartGame();
        Assert.False(player.GetComponent<CircleCollider2D>().isTrigger);
        Assert.Equal(1f, player.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void AHeadOnAnotherTailTakesHalfTheAttackOfItsLife() {
        var scene = start(CharacterType.SOLDIER, 5);
        var player = scene.player;
        var other = GameManager.Instance.players[1];
        var ghost = GameManager.Instance.players[5];
        // A point half a unit up and right of the player's head, close enough for a tail part
        // there to be hit.
        var near = (Vector2)player.transform.position + new Vector2(0.5f, 0.5f);

        other.bodyParts[3].Position = near;
        // The soldier's attack of 3 costs the other half of it: life 5 becomes 3.5 and the player
        // scores 1.
        player.gameObject.SendMessage("Update");
        Assert.Equal(3.5f, get<float>(other, "life"));
        Assert.Equal(1, player.GetScore());
        // A second Update right after does no damage; the test clears lastHitDateTime below to
        // allow the next hit at once.
        player.gameObject.SendMessage("Update");
        Assert.Equal(3.5f, get<float>(other, "life"));

        other.lastHitDateTime = DateTime.MinValue;
        // The life power-up protects the other, and the ghost in special mode is not hit either,
        // so the score stays at 1.
        touch(other, collectable(scene, "LifePowerup"));
        ghost.bodyParts[2].Position = near;
        ghost.goToSpecialMode();
        player.gameObject.SendMessage("Update");
        Assert.Equal(1, player.GetScore());

        set(other, "isInSpecialLifeMode", false);
        set(other, "life", 1f);
        player.gameObject.SendMessage("Update");
        Assert.Equal(5f, get<float>(other, "life"));
        Assert.Equal(2, player.GetScore());
        Assert.Equal(1, get<int>(player, "spermValue"));
        Assert.Equal(GameState.STARTED, GameManager.Instance.gameState);
    }

    [Fact]
    public void AnEggIsEnteredAndItsCoreTakesItAndMakesItFire() {
        var scene = start(CharacterType.SOLDIER);
        var player = scene.player;
        var egg = scene.egg;
        var core = egg.transform.Find("Core").gameObject;

        touch(player, egg.gameObject);
        // Both players enter the egg; eggState becomes 1 and the player is inside it.
        touch(GameManager.Instance.players[1], egg.gameObject);
        Assert.True(player.isInEgg);
        Assert.Equal(1, egg.eggState);
        player.gameObject.SendMessage("Update");
        // Inside the egg speed is 8, and 14 in special mode; a Life pickup there adds no score.
        Assert.Equal(8f, get<float>(player, "speed"));
        player.goToSpecialMode();
        Assert.Equal(14f, get<float>(player, "speed"));
        touch(player, collectable(scene, "Life"));
        Assert.Equal(0, player.GetScore());

        // Touching the core gives 80 points, sets eggState to 2, counts one egg, and starts the
        // egg firing bullets owned by this player.
        touch(player, core);
        Assert.Equal(80, player.GetScore());
        Assert.Equal(2, egg.eggState);
        Assert.Equal(1, get<int>(player, "eggValue"));
        Assert.True(GameManager.Instance.isAnEggFiring());
        var bullets = new List<List<MapItem>>();
        // Fills the list with the map cells around the egg within range 2; summing over the cells
        // counts the bullets whose ownerID is this player.
        CollisionMap.Instance.GetNearbyBullets(egg.transform.position, bullets, 2);
        Assert.Equal(8, bullets.Sum(cell => cell.Count(bullet => bullet.ownerID == player.GetInstanceID())));

        // Leaving the egg keeps eggState at 2, and entering again no longer puts the player
        // inside.
        touch(player, egg.gameObject, "OnTriggerExit2D");
        touch(GameManager.Instance.players[1], egg.gameObject, "OnTriggerExit2D");
        Assert.Equal(2, egg.eggState);
        touch(player, egg.gameObject);
        Assert.False(player.isInEgg);
    }

    [Fact]
    public void AnotherPlayersBulletsCostHalfALifeOneAFrame() {
        var scene = start(CharacterType.SOLDIER);
        var player = scene.player;
        var owner = GameManager.Instance.players[1];
        scene.egg.AssignToPlayer(owner);
        // Between the bullets at 0 and 45 degrees, within 1.1 units of both.
        var between = scene.egg.transform.position + new Vector3(1.28f, 0.53f, 0);
        owner.transform.position = between;
        // The owner standing among its own bullets keeps its full life of 5.
        owner.gameObject.SendMessage("Update");
        Assert.Equal(5f, get<float>(owner, "life"));

        // The life power-up protects the player at first, so the first Update leaves life at 5.
        touch(player, collectable(scene, "LifePowerup"));
        player.transform.position = between;
        player.gameObject.SendMessage("Update");
        Assert.Equal(5f, get<float>(player, "life"));

        set(player, "isInSpecialLifeMode", false);
        // With protection off, one hit costs 0.5: 5 becomes 4.5, and two more Updates end at 4,
        // after which eight bullets around the egg are down to six.
        player.gameObject.SendMessage("Update");
        Assert.Equal(4.5f, get<float>(player, "life"));
        player.gameObject.SendMessage("Update");
        player.gameObject.SendMessage("Update");
        Assert.Equal(4f, get<float>(player, "life"));
        var bullets = new List<List<MapItem>>();
        CollisionMap.Instance.GetNearbyBullets(scene.egg.transform.position, bullets, 2);
        Assert.Equal(6, bullets.Sum(cell => cell.Count));
    }

    [Fact]
    public void DeathEndsTheRoundWithTheEndPanelAndStartGameStartsTheNext() {
        var scene = start(CharacterType.TANK, 3);
        var player = scene.player;
        // Resets the static best score, so the end panel shows this round's 30 as the best.
        Items.bestScore = 0;
        set(player, "score", 30);
        GameManager.Instance.gameObject.SendMessage("Update");

        // A fatal decreaseLife returns true, sets the state to READY, moves the head to x =
        // float.MaxValue, and swaps the in-game panel for the end panel.
        Assert.True(player.decreaseLife(10));
        Assert.Equal(GameState.READY, GameManager.Instance.gameState);
        Assert.Equal(float.MaxValue, player.transform.position.x);
        Assert.False(scene.uiManager.inGamePanel.activeSelf);
        Assert.True(scene.uiManager.endPanel.activeSelf);
        Assert.Equal(new[] { "TANK", "0", "1", "0", "0", "0", "30", "30" }, scene.uiManager.endPanelTexts.Select(text => text.text));

        var bodyParts = player.bodyParts;
        // The next round reuses the same bodyParts list object, puts the head back inside 0 to
        // 100, and resets score and life.
        GameManager.Instance.StartGame();
        Assert.Equal(GameState.STARTED, GameManager.Instance.gameState);
        Assert.InRange(player.transform.position.x, 0, 100);
        Assert.Same(bodyParts, player.bodyParts);
        Assert.Equal("0", scene.uiManager.scoreText.text);
        Assert.Equal("5", scene.uiManager.lifePowerText.text);
        Assert.True(scene.uiManager.inGamePanel.activeSelf);
        // The SCOUT of the first round comes back as a CLUSTER, with the CLUSTER's sizes.
        var cluster = GameManager.Instance.players[1];
        Assert.Same(cluster.clusterSprite, cluster.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(1f, cluster.transform.localScale.x);
        Assert.Equal(1f, tailScale(cluster, 1), 3);

        // A second death keeps the best score at 30 in the eighth text.
        player.decreaseLife(10);
        Assert.InRange(int.Parse(scene.uiManager.endPanelTexts[2].text), 20, 79);
        Assert.Equal("30", scene.uiManager.endPanelTexts[7].text);
    }

    [Fact]
    public void IsDestroyedOnlyForADestroyedObjectStillReferenced() {
        var scene = start(CharacterType.SOLDIER);
        var gameObject = new GameObject("Bullet");
        // A live object and null are both not destroyed; only an object destroyed while still
        // referenced counts as destroyed.
        Assert.False(scene.player.IsDestroyed(gameObject));
        Assert.False(scene.player.IsDestroyed(null));
        UnityEngine.Object.Destroy(gameObject);
        Assert.True(scene.player.IsDestroyed(gameObject));
    }
}
