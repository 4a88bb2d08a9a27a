// Starts the game: builds the scene, runs 50 physics ticks a second in real time and hands each
// typed line to the game.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Tick n is due at n × 20 ms on the stopwatch, which matches the 0.02 s time step. A tick that is
/// late sleeps 0, so missed ticks run back to back; for example, tick 5 is due at 100 ms, and with
/// 93 ms elapsed the thread sleeps 7.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The folder is created if it is missing, and it is set before the scene is built, so
        // DataSaveManager reads and writes its JSON files there from its first access.
        Application.persistentDataPath = Directory.CreateDirectory("saves").FullName;
        Console.WriteLine("Saves: " + Application.persistentDataPath);
        // A first argument replaces GameController's levelName and names the file under
        // Resources/Levels; with no argument the field keeps its own value.
        GameScene game = new GameScene(args.Length > 0 ? args[0] : null);
        new Thread(() =>
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (long tick = 0; ; tick++)
            {
                Thread.Sleep((int)Math.Max(0, tick * 20 - clock.ElapsedMilliseconds));
                // The input loop locks the same object, so a command never runs halfway through a
                // Step.
                lock (game)
                {
                    game.Step();
                }
            }
        }) { IsBackground = true }.Start();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A word that is not a number gives 0, so "move 3 -1" yields 0, 3, -1, with the
            // command word at index 0.
            float[] numbers = Array.ConvertAll(words, w => float.TryParse(w, out float n) ? n : 0f);
            // The sleep happens outside the lock, so ticks keep running while the loop waits; the
            // same line then prints both holes below.
            if (words.Length == 2 && words[0] == "wait")
                Thread.Sleep((int)(numbers[1] * 1000));
            lock (game)
            {
                if (words.Length == 3 && words[0] == "move")
                {
                    // Each move presses at the origin and drags to the given point, so with a
                    // handle range of 1 Direction becomes that point, shortened to length 1. "move
                    // 0 0" also releases the joystick, which zeroes Direction.
                    game.joystick.OnPointerDown(new Vector2(0, 0));
                    game.joystick.OnDrag(new Vector2(numbers[1], numbers[2]));
                    if (numbers[1] == 0 && numbers[2] == 0)
                        game.joystick.OnPointerUp();
                }
                else if (words.Length == 2 && words[0] == "booster" && numbers[1] is >= 0 and < 5)
                    game.popup.OnClickBooster((int)numbers[1]);
                else if (words.Length == 2 && words[0] == "wait")
                {
                    Print(game, game.player);
                    Print(game, game.bot);
                }
                else
                    Console.WriteLine("unknown word: " + line);
            }
        }
    }

    static void Print(GameScene game, HoleController hole)
    {
        // The running boosters, each numbered one with the seconds that its bar shows.
        bool[] running = { hole.isUpSize, hole.isIndicator, hole.isMagnet, hole.isFreeze, hole.isFlash };
        string boosters = "";
        // Only bars 0–3 exist, so speed (4) is listed without seconds; for example, magnet running
        // with its bar at 7.5 adds " 2 (7.5s)".
        for (int i = 0; i < 5; i++)
            boosters += running[i] ? $" {i}" + (i < 4 ? $" ({game.popup.ListProgressBooster[i].value:0.0}s)" : "") : "";
        Console.WriteLine($"{hole.gameObject.name}: {hole.transform.position} {GameScene.Get<TMPro.TextMeshPro>(hole, "txtSize").text} exp {hole.m_currentExp}"
            + $" score {game.controller.currentScore} time {game.controller.timeLeft:0.0} coins {DataSaveManager.playerSaveData.m_coin}"
            + $" events {game.popup.m_EventClaim} stunned {GameScene.Get<bool>(hole, "isStun")} boosters [{boosters.Trim()}] touching {hole.isCollidingWithHole}");
    }
}
