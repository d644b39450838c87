// The start program's command loop: frames run paced in real time while typed commands (or the lines
// of a script file) act on the scene as a person and the native app would.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using FruitSwipeMatch3Kit;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    const string Help = "commands: click PATH | tap PATH | tap X Y (board cell) | swipe X1 Y1 X2 Y2 ... (board cells) | wait SECONDS | show [PATH] | native OBJECT METHOD [ARG] | pause | resume | quit";

    public static int Main(string[] args)
    {
        int script = Array.IndexOf(args, "--script");
        string settingsPath = args.Where((a, i) => !a.StartsWith("--") && (script < 0 || i != script + 1)).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "player.json");
        if (args.Contains("--log")) Debug.Output = line => Console.WriteLine("[log] " + line);
        Player.Start(JObject.Parse(File.ReadAllText(settingsPath)));
        Console.WriteLine(Help);

        var lines = new BlockingCollection<string>();
        if (script >= 0) { foreach (var l in File.ReadAllLines(args[script + 1])) lines.Add(l); lines.CompleteAdding(); }
        else new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            if (lines.TryTake(out var line, (int)(Engine.Step * 1000)))
            {
                Console.WriteLine("> " + line);
                if (!Run(line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries))) break;
            }
            else Engine.Frame();
        }
        Player.Server?.Stop();
        return 0;
    }

    static void Paced(float seconds)
    {
        for (float t = 0; t < seconds; t += Engine.Step)
        {
            Engine.Frame();
            Thread.Sleep((int)(Engine.Step * 1000));
        }
    }

    /// Runs one command; false to quit.
    static bool Run(string[] c)
    {
        if (c.Length == 0 || c[0].StartsWith("#")) return true;
        try
        {
            switch (c[0])
            {
                case "quit": return false;
                case "wait": Paced(float.Parse(c[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click":
                    // Every click handler on the object gets a blank event with no raycast and no
                    // pointer position, unlike Unity's EventSystem, which sends the click only to
                    // the handler under the pointer.
                    foreach (var h in Find(c[1]).GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData());
                    Engine.Frame();
                    break;
                case "tap":
                    Input.Tap(c.Length == 3 ? Cells(c)[0] : Camera.main.WorldToScreenPoint(Find(c[1]).transform.position));
                    Engine.Frame();
                    break;
                case "swipe":
                    var points = Cells(c);
                    Input.Swipe(points);
                    Engine.Frames(points.Length);
                    break;
                case "show": Show(c.Length > 1 ? Find(c[1]) : null); break;
                case "native": Find(c[1]).SendMessage(c[2].Split(' ')[0], c[2].Contains(' ') ? c[2].Substring(c[2].IndexOf(' ') + 1) : null); Engine.Frame(); break;
                case "pause": Engine.Broadcast("OnApplicationPause", true); break;
                case "resume": Engine.Broadcast("OnApplicationPause", false); break;
                default: Console.WriteLine(Help); break;
            }
        }
        catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        return true;
    }

    /// The screen points of the board cells "X Y X Y ..." that follow the command.
    static Vector3[] Cells(string[] c)
    {
        var level = Unity.Entities.World.DefaultGameObjectInjectionWorld.GetExistingSystem<LevelCreationSystem>();
        var n = string.Join(' ', c.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        return Enumerable.Range(0, n.Length / 2).Select(i => Camera.main.WorldToScreenPoint(level.TilePositions[n[2 * i] + n[2 * i + 1] * level.Width])).ToArray();
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new ArgumentException("no active object " + path);

    /// Prints the active objects under the given one (or the whole scene) with their positions and texts.
    public static void Show(GameObject from)
    {
        var all = Engine.All(true).Where(g => from == null || g.Path == from.Path || g.Path.StartsWith(from.Path + "/"));
        foreach (var g in all)
        {
            var text = g.GetComponent<UnityEngine.UI.Text>()?.text ?? g.GetComponent<TMPro.TextMeshProUGUI>()?.text;
            Console.WriteLine($"{g.Path} {g.transform.position}" + (string.IsNullOrEmpty(text) ? "" : $" \"{text}\""));
        }
    }
}
