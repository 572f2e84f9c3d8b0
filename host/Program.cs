/*
 * Reads the command line into options and a list of steps, builds the world, and then drives it
 * one step at a time while printing what the player would see. An option that takes a value only
 * consumes the next argument if there is one. Anything else, including an option with its value
 * missing, is kept as a step. Steps run in order until the list ends or the engine reports a quit
 * request. After that the app is paused, quit, and its notifications are printed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Unity player's part: builds the boot world, runs frames and the steps given on the command line.
/// Usage: [--data DIR] [--cloud DIR] [--signed-out] [--quest-reward JSON]
/// [wait S | click NAME | drag NAME DX | key NAME | alert BUTTON | background [KIND] | swrve ACTION | show]...
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = null;
        string cloudDir = null;
        bool signedOut = false;
        string questReward = null;
        List<string> steps = new List<string>();
        // A trailing "--data", "--cloud" or "--quest-reward" fails its length check and is kept as
        // a step, so the run later prints it as an unknown step.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length)
            {
                dataDir = args[++i];
            }
            else if (args[i] == "--cloud" && i + 1 < args.Length)
            {
                cloudDir = args[++i];
            }
            else if (args[i] == "--signed-out")
            {
                signedOut = true;
            }
            else if (args[i] == "--quest-reward" && i + 1 < args.Length)
            {
                questReward = args[++i];
            }
            else
            {
                steps.Add(args[i]);
            }
        }

        // The world is built before the sign-in flag and quest reward are set, and both are set
        // before the first frame runs, so that frame already sees them.
        World.StartServer();
        World.Build(dataDir, cloudDir);
        GooglePlayGames.PlayGamesPlatform.SignedOut = signedOut;
        // The reward JSON is passed on as UTF-8 bytes; without the option the claimable reward is
        // null.
        GooglePlayGames.PlayGamesPlatform.ClaimableQuestReward = questReward != null ? System.Text.Encoding.UTF8.GetBytes(questReward) : null;
        EngineHost.Frame();
        // With no steps given, the run plays for five seconds and then prints the world once.
        if (steps.Count == 0)
        {
            steps.AddRange(new[] { "wait", "5", "show" });
        }

        // The quit flag is checked again before each step, so a step that quits stops the rest. A
        // step missing its argument matches none of the branches below and prints as unknown; for
        // example, a final "wait" prints unknown step 'wait'.
        for (int i = 0; i < steps.Count && !EngineHost.QuitRequested; i++)
        {
            string step = steps[i];
            if (step == "wait" && i + 1 < steps.Count)
            {
                float seconds;
                // The invariant culture makes "0.5" parse the same whatever the machine's locale.
                // The argument is consumed even when it fails to parse.
                if (float.TryParse(steps[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    EngineHost.Run(seconds);
                }
                else
                {
                    Console.WriteLine("[host] wait needs a number of seconds, not '" + steps[i] + "'");
                }
            }
            else if (step == "click" && i + 1 < steps.Count)
            {
                string name = steps[++i];
                if (!World.Click(name))
                {
                    Console.WriteLine("[host] nothing clickable named '" + name + "'");
                }
            }
            else if (step == "drag" && i + 2 < steps.Count)
            {
                string name = steps[++i];
                float dx;
                // Both arguments are consumed before parsing, so steps[i] in the message is the
                // amount text. A bad number short-circuits before the drag is tried.
                if (!float.TryParse(steps[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !EngineHost.Drag(name, dx))
                {
                    Console.WriteLine("[host] can't drag '" + name + "' by '" + steps[i] + "'");
                }
            }
            else if (step == "key" && i + 1 < steps.Count)
            {
                KeyCode key;
                // Key names match KeyCode members case-insensitively, so "space" finds
                // KeyCode.Space.
                if (Enum.TryParse(steps[++i], true, out key))
                {
                    EngineHost.PressKey(key);
                }
                else
                {
                    Console.WriteLine("[host] no key named '" + steps[i] + "'");
                }
            }
            else if (step == "alert" && i + 1 < steps.Count)
            {
                if (!Device.NativeAlert.Press(steps[++i]))
                {
                    Console.WriteLine("[host] no open alert with a button '" + steps[i] + "'");
                }
            }
            else if (step == "background")
            {
                // Followed by a notification kind, the app comes back as opened from such a notification.
                EngineHost.Pause(true);
                // The next argument is taken only if it is exactly the name of a NotificationType
                // member, since IsDefined is case-sensitive. Otherwise it stays in the list and
                // runs as the next step.
                if (i + 1 < steps.Count && Enum.IsDefined(typeof(NotificationType), steps[i + 1]))
                {
                    // The kind is set between the pause and the resume, so the resume already sees
                    // it.
                    Device.LocalNotifications.OpenedFromKind = steps[++i];
                }
                EngineHost.Pause(false);
            }
            else if (step == "swrve" && i + 1 < steps.Count)
            {
                SwrveSDK.TestDeliverAction(steps[++i]);
            }
            else if (step == "show")
            {
                Console.Write(World.Describe());
            }
            else
            {
                Console.WriteLine("[host] unknown step '" + step + "'");
            }
        }

        // The player leaves: the app goes to the background and is closed; the notifications it leaves are listed as `show` does.
        EngineHost.Pause(true);
        EngineHost.Quit();
        foreach (string line in World.Notifications())
        {
            Console.WriteLine(line);
        }
        // Failed steps only print a message; Main returns 0 whatever happened.
        return 0;
    }
}
