/*
 * Runs one round without a screen: it builds the scene, picks the own player's character, starts
 * the game and steps through up to 500 frames of 0.02 s each. In each frame the joystick aims at
 * the nearest collectable and the frame runs. Trigger enter and exit messages then stand in for
 * physics for anything within 1 unit of the head. Each second it prints the in-game texts, and if
 * the round has ended it prints the end panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays one round of 10 seconds of game time: the joystick points at the nearest collectable, as a
/// user's thumb would, and the own player touches what comes within 1 unit, as Unity's physics would.
/// Usage: dotnet run --project example [SCOUT|SOLDIER|TANK|CLUSTER|GHOST]
/// </summary>
public static class Program
{
    /// <summary>
    /// 50 frames a second gives Time.deltaTime 0.02 s and 500 frames for the 10-second round.
    /// </summary>
    private const int FRAMES_PER_SECOND = 50;

    public static void Main(string[] args)
    {
        var scene = Scene.Build();
        Time.deltaTime = 1f / FRAMES_PER_SECOND;
        // The name is matched ignoring case, so "tank" works; a name that is no CharacterType
        // makes Enum.Parse throw before the game starts, and with no argument the own player is a
        // SOLDIER.
        UIManager.Instance.selectedCharacterType = args.Length > 0 ? Enum.Parse<CharacterType>(args[0], true) : CharacterType.SOLDIER;
        GameManager.Instance.StartGame();

        var head = scene.player.transform;
        // Core is found as the egg's child, placed on the egg's point by Scene.Build, so both come
        // within reach on the same frame and the egg's enter message goes first.
        var touchables = scene.collectables.Append(scene.egg.gameObject).Append(scene.egg.transform.Find("Core").gameObject).ToList();
        var touching = new HashSet<GameObject>();
        for (int frame = 1; frame <= 10 * FRAMES_PER_SECOND && GameManager.Instance.gameState == GameState.STARTED; frame++) {
            var nearest = scene.collectables.OrderBy(collectable => (collectable.transform.position - head.position).magnitude).First();
            // The direction is the raw offset, not a unit vector: its length is the distance to
            // the target.
            MoveJoystick.direction = nearest.transform.position - head.position;
            scene.Frame();

            foreach (var touchable in touchables) {
                bool near = (touchable.transform.position - head.position).magnitude <= 1;
                // HashSet.Add is true only on the first frame within 1 unit and Remove only on the
                // first frame beyond it, so each approach sends one enter and one exit rather than
                // one per frame.
                if (near && touching.Add(touchable)) {
                    scene.player.gameObject.SendMessage("OnTriggerEnter2D", touchable.GetComponent<Collider2D>());
                }
                else if (!near && touching.Remove(touchable)) {
                    scene.player.gameObject.SendMessage("OnTriggerExit2D", touchable.GetComponent<Collider2D>());
                }
            }

            // Frames 50, 100, …, 500 print seconds 1 to 10, padded to two characters.
            if (frame % FRAMES_PER_SECOND == 0) {
                var ui = scene.uiManager;
                Console.WriteLine($"{frame / FRAMES_PER_SECOND,2} s  score {ui.scoreText.text}  life {ui.lifePowerText.text}  attack {ui.attackPowerText.text}  skill {ui.skillPowerText.text}  special {ui.specialPowerText.text}");
            }
        }

        // GameState has only READY and STARTED, so READY here means the round left STARTED before
        // the frames ran out; the eight end texts are then printed under Program's labels.
        if (GameManager.Instance.gameState == GameState.READY) {
            string[] labels = { "character", "survived (s)", "rank", "food", "eggs", "sperm", "score", "best score" };
            for (int i = 0; i < labels.Length; i++) {
                Console.WriteLine($"{labels[i]}: {scene.uiManager.endPanelTexts[i].text}");
            }
        }
    }
}
