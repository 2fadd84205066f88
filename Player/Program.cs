// The host's part: registers the scenes, loads Welcome, runs frames paced to the wall clock,
// prints the log and every on-screen text when it changes, and takes typed commands:
//   click NAME | look DX DY | aim NAME | press ACTION | send NAME METHOD [TEXT] | wait SECONDS | quit
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Last text printed for each label; PrintTexts compares against it so a label is written only
    /// when its text changes, and entries stay after a label is hidden.
    /// </summary>
    private static readonly Dictionary<TMP_Text, string> shown = new Dictionary<TMP_Text, string>();

    public static int Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Welcome");

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so this background thread queues typed lines while frames keep
        // running; CompleteAdding at end of input lets the loop stop once the queue is drained,
        // and IsBackground keeps the thread from holding the process open.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        // Unscaled time before which no command is taken; each command's return value replaces it,
        // and only wait returns a time in the future.
        float waitUntil = 0f;
        while (!Engine.QuitRequested)
        {
            // At most one command is taken per frame, and frames keep running through a wait, so
            // "wait 2" lets about 120 frames pass before the next command.
            if (Time.unscaledTime >= waitUntil && commands.TryTake(out string command))
            {
                Console.WriteLine("> " + command);
                if (command.Trim() == "quit")
                {
                    break;
                }
                waitUntil = Command(command);
            }
            else if (Time.unscaledTime >= waitUntil && commands.IsCompleted)
            {
                // Input has ended, every queued command has run and any wait is over.
                break;
            }
            // Frame n is due n*1000/60 ms after start: frame 30 is due at 500 ms, so at 480 ms
            // elapsed the loop sleeps 20 ms; when behind, ahead is negative and frames run back to
            // back.
            long ahead = (long)(frames * 1000.0 / 60.0) - clock.ElapsedMilliseconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)ahead);
            }
            Engine.Step();
            frames++;
            PrintTexts();
        }
        // Saved once, after the loop ends by any of its exits.
        PlayerPrefs.Save();
        return 0;
    }

    private static void PrintTexts()
    {
        foreach (GameObject go in Engine.Objects)
        {
            TMP_Text label = go.GetComponent<TMP_Text>();
            // Hidden or disabled labels are skipped but keep their last printed text, so one that
            // reappears unchanged is not printed again.
            if (label != null && label.isActiveAndEnabled && (!shown.TryGetValue(label, out string last) || last != label.text))
            {
                shown[label] = label.text;
                Console.WriteLine($"[{go.name}] {label.text}");
            }
        }
    }

    private static float Number(string text)
    {
        // Invariant culture reads "0.5" the same on any locale; text that is not a number throws.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>Runs one typed command; returns the unscaled time until which the next one waits.</summary>
    public static float Command(string line)
    {
        // At most four words, so send's fourth word keeps the rest of the line: "send Child1 Ask
        // apa kabar" gives TEXT "apa kabar".
        string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        // Looked up before the switch for click, aim and send; Engine.Find prefers an active
        // object and gives null when no name matches.
        GameObject target = words.Length > 1 ? Engine.Find(words[1]) : null;
        switch (words.Length > 0 ? words[0] : "")
        {
            case "click":
                Button button = target != null ? target.GetComponent<Button>() : null;
                // A missing, hidden, disabled or non-interactable button is reported rather than
                // clicked.
                if (button != null && button.isActiveAndEnabled && button.interactable)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    Console.WriteLine("(tidak ada tombol aktif bernama " + words[1] + ")");
                }
                break;
            case "look":
                Engine.Look(Number(words[1]), Number(words[2]));
                break;
            case "aim":
                Aim(target);
                break;
            case "press":
                Engine.Press(words[1]);
                break;
            case "send":
                if (target != null)
                {
                    // With no fourth word the method receives null.
                    target.SendMessage(words[2], words.Length > 3 ? words[3] : null);
                }
                else
                {
                    Console.WriteLine("(tidak ada objek bernama " + words[1] + ")");
                }
                break;
            case "wait":
                // The main loop takes no further command until unscaled time reaches this.
                return Time.unscaledTime + Number(words[1]);
            default:
                Console.WriteLine("(perintah tidak dikenal)");
                break;
        }
        // Zero is already past, so the next command may run on the next frame.
        return 0f;
    }

    /// <summary>Turns the view onto an object by feeding the look action, as a hand on the mouse would.</summary>
    private static void Aim(GameObject target)
    {
        Camera cam = Camera.main;
        MouseLook look = cam != null ? cam.GetComponent<MouseLook>() : null;
        if (target == null || look == null)
        {
            Console.WriteLine("(tidak bisa membidik)");
            return;
        }
        // Three look-and-step rounds, each measured from where the previous frame left the camera,
        // so any part of a turn not applied is taken up in the next round.
        for (int i = 0; i < 3; i++)
        {
            Vector3 d = target.transform.position - cam.transform.position;
            // Heading from +Z toward +X in degrees, as Unity's Y angle; d = (1, 0, 1) gives 45.
            float yaw = (float)(Math.Atan2(d.x, d.z) * 180.0 / Math.PI);
            // Negated because a positive X angle tips the view down; a target up and ahead, d =
            // (0, 1, 1), gives -45.
            float pitch = (float)(-Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180.0 / Math.PI);
            Vector3 now = cam.transform.eulerAngles;
            // Wraps the difference into -180..180 so the view turns the short way: yaw 10 and
            // now.y 350 give (-340 + 540) % 360 - 180 = 20.
            float dYaw = ((yaw - now.y) % 360f + 540f) % 360f - 180f;
            float dPitch = ((pitch - now.x) % 360f + 540f) % 360f - 180f;
            // Degrees turned per unit of look input, taking one frame as 1/60 s; sensitivity 100
            // and multiplier 1 give about 1.67, so a 20 degree turn needs about 12 units.
            float perUnit = look.mouseSensitivity * look.sensitivityMultiplier / 60f;
            // dPitch is negated because a positive look Y turns the view up, which lowers the X
            // angle.
            Engine.Look(dYaw / perUnit, -dPitch / perUnit);
            Engine.Step();
        }
    }
}
