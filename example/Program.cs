// The start of Dig Drivers: does Unity's part for this game. It builds the scene, runs the frames in real time at
// Application.targetFrameRate and applies the player's commands from standard input, one between two frames:
//   type NAME TEXT | click NAME | slide NAME VALUE | key KEY [SECONDS] | wait SECONDS | show
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        // The loop below checks this flag and ends once the application starts quitting.
        Application.quitting += () => quit = true;
        Engine.RegisterScene(0, GameScene.Build);
        SceneManager.LoadScene(0);
        var commands = new BlockingCollection<string>();
        // Standard input is read on a background thread, so frames keep running while no command
        // is typed. At end of input, CompleteAdding lets the loop notice that no more commands are
        // coming.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        // Maps each held key to the frame number at which it is released.
        var releases = new Dictionary<KeyCode, int>();
        var clock = Stopwatch.StartNew();
        // next is the planned time of the next frame; holdUntil is the time before which no
        // further command is taken.
        double next = 0, holdUntil = 0;
        while (!quit)
        {
            // At most one command is taken per frame, and none while a wait is running.
            if (clock.Elapsed.TotalSeconds >= holdUntil && commands.TryTake(out var line))
            {
                holdUntil = clock.Elapsed.TotalSeconds + Apply(line, releases);
            }
            // The program stops only when input has ended, no key is still held and the last wait
            // has passed.
            if (commands.IsCompleted && releases.Count == 0 && clock.Elapsed.TotalSeconds >= holdUntil) break;
            Engine.Step();
            foreach (var key in releases.Where(r => r.Value <= Time.frameCount).Select(r => r.Key).ToList())
            {
                Engine.KeyUp(key);
                releases.Remove(key);
            }
            // Frames are paced at the target rate, or at 60 when the rate is not positive. If the
            // loop falls behind, it does not sleep, so the following frames run back to back until
            // it catches up.
            next += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            var ahead = next - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
        foreach (var runner in Fusion.NetworkRunner.Instances.ToList()) runner.Shutdown();
    }

    // Applies one command; returns the seconds that hold the next command back.
    public static double Apply(string line, Dictionary<KeyCode, int> releases)
    {
        // The line is split into at most three parts, so the text of type keeps its spaces: "type
        // _roomName my room" gives rest "my room".
        var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return 0;
        string arg = parts.Length > 1 ? parts[1] : "", rest = parts.Length > 2 ? parts[2] : "";
        switch (parts[0])
        {
            // When a guard fails, the next case is tried. click tries a Button first, then a
            // Toggle; a line that matches no case reaches default.
            case "type" when Find<TMP_InputField>(arg) is TMP_InputField field:
                field.text = rest;
                break;
            case "click" when Find<Button>(arg) is Button button:
                button.onClick.Invoke();
                break;
            case "click" when Find<Toggle>(arg) is Toggle toggle:
                toggle.isOn = !toggle.isOn;
                break;
            case "slide" when Find<Slider>(arg) is Slider slider && float.TryParse(rest, CultureInfo.InvariantCulture, out float value):
                slider.value = value;
                break;
            case "key" when Enum.TryParse(arg, true, out KeyCode key) && double.TryParse(rest == "" ? "0" : rest, CultureInfo.InvariantCulture, out double seconds):
                Engine.KeyDown(key);
                // Hold time is counted at 60 frames per second, with at least one frame: "key
                // Space 0.5" holds for 30 frames, and a missing time gives 1.
                releases[key] = Time.frameCount + Math.Max(1, (int)Math.Round(seconds * 60));
                break;
            case "wait" when double.TryParse(arg, CultureInfo.InvariantCulture, out double wait):
                return wait;
            case "show":
                Console.Write(Show.Screen());
                break;
            default:
                Console.Error.WriteLine("cannot do: " + line);
                break;
        }
        return 0;
    }

    /// <summary>
    /// Returns the first enabled component of type T whose object has this name, or null if there
    /// is none.
    /// </summary>
    static T Find<T>(string name) where T : Behaviour =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name && c.enabled);
}
