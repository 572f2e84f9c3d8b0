using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Unity player's part: builds the boot world, runs frames and the steps given on the command line.
/// Usage: [--data DIR] [--cloud DIR] [wait S | click NAME | drag NAME DX | key NAME | show]...
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = null;
        string cloudDir = null;
        List<string> steps = new List<string>();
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
            else
            {
                steps.Add(args[i]);
            }
        }

        World.StartServer();
        World.Build(dataDir, cloudDir);
        EngineHost.Frame();
        if (steps.Count == 0)
        {
            steps.AddRange(new[] { "wait", "5", "show" });
        }

        for (int i = 0; i < steps.Count; i++)
        {
            string step = steps[i];
            if (step == "wait" && i + 1 < steps.Count)
            {
                float seconds;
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
                if (!EngineHost.Click(name))
                {
                    Console.WriteLine("[host] nothing clickable named '" + name + "'");
                }
            }
            else if (step == "drag" && i + 2 < steps.Count)
            {
                string name = steps[++i];
                float dx;
                if (!float.TryParse(steps[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out dx) || !EngineHost.Drag(name, dx))
                {
                    Console.WriteLine("[host] can't drag '" + name + "' by '" + steps[i] + "'");
                }
            }
            else if (step == "key" && i + 1 < steps.Count)
            {
                KeyCode key;
                if (Enum.TryParse(steps[++i], true, out key))
                {
                    EngineHost.PressKey(key);
                }
                else
                {
                    Console.WriteLine("[host] no key named '" + steps[i] + "'");
                }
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
        return 0;
    }
}
