// The start: what Unity itself does for the program. It applies the settings, starts the
// outside servers' stand-ins on loopback, registers the scene builders, loads the first scene and
// runs frames, reading commands from its input and printing the texts of the active windows.
using System;
using System.Collections.Generic;
using System.Linq;
using Stubs.Servers;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        using (StubServer server = StubServer.Start())
        {
            Environment.SetEnvironmentVariable("STUBS_SERVER", server.Url);
            Scenes.Register();
            Host.LoadScene(Constants.PROJECT_GALERY);

            Settle();
            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                Run(line.Trim());
                Settle();
            }

            if (!Host.QuitRequested)
            {
                Application.Quit();
            }
        }
    }

    private static string printed;

    /// <summary>Runs frames until the screen stays the same (the servers have answered), then prints it if it changed.</summary>
    private static void Settle()
    {
        string screen = Screen();
        for (int still = 0; still < 25 && !Host.QuitRequested; still++)
        {
            Host.RunFrames(3);
            System.Threading.Thread.Sleep(20);
            string now = Screen();
            if (now != screen)
            {
                screen = now;
                still = 0;
            }
        }

        if (printed != screen)
        {
            Console.WriteLine(screen);
            printed = screen;
        }
    }

    /// <summary>
    /// The texts of each active window (a child of the canvas, or a popup), then the commands that
    /// its reachable controls take, each behind ">".
    /// </summary>
    public static string Screen()
    {
        var texts = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
            .Select(t => (part: t.transform, shown: t.text));
        var covers = Covers();
        var commands = UnityEngine.Object.FindObjectsOfType<Selectable>()
            .Where(c => Verb(c) != null && Reachable(c, covers))
            .Select(c => (part: c.transform, shown: "> " + Verb(c) + " " + c.name));
        var windows = texts.Concat(commands).GroupBy(t => Window(t.part));
        return string.Concat(windows.Select(w => "[" + w.Key.name + "] " + string.Join(" | ", w.Select(t => t.shown)) + Environment.NewLine)) + "----";
    }

    private static string Verb(Selectable control) =>
        control is Button ? "click" : control is Toggle ? "toggle" : control is InputField ? "type" : null;

    /// <summary>Where the enabled raycast targets that fill the canvas (as the licence gate's modal image) are drawn.</summary>
    private static List<List<int>> Covers()
    {
        return UnityEngine.Object.FindObjectsOfType<Graphic>()
            .Where(cover => cover.enabled && cover.raycastTarget && cover.gameObject.activeInHierarchy && FillsCanvas(cover.transform))
            .Select(cover => DrawOrder(cover.transform)).ToList();
    }

    /// <summary>A control a user can use: active, interactable, and under none of the covers.</summary>
    private static bool Reachable(Selectable control, List<List<int>> covers)
    {
        return control.gameObject.activeInHierarchy && control.interactable && !covers.Any(cover => DrawnAbove(cover, DrawOrder(control.transform)));
    }

    private static bool FillsCanvas(Transform part)
    {
        for (; part.parent != null; part = part.parent)
        {
            var rect = (RectTransform)part;
            if (rect.anchorMin != Vector2.zero || rect.anchorMax != Vector2.one)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>Where the part is drawn: its root by the order the roots were made, then its sibling index at each level.</summary>
    private static List<int> DrawOrder(Transform part)
    {
        var order = new List<int>();
        for (; part.parent != null; part = part.parent)
        {
            Transform parent = part.parent;
            order.Insert(0, Enumerable.Range(0, parent.childCount).First(i => parent.GetChild(i) == part));
        }
        order.Insert(0, part.gameObject.GetInstanceID());
        return order;
    }

    private static bool DrawnAbove(List<int> cover, List<int> control)
    {
        for (int i = 0; i < cover.Count && i < control.Count; i++)
        {
            if (cover[i] != control[i])
            {
                return cover[i] > control[i];
            }
        }
        // A graphic inside the control, or one holding it, passes the pointer on to it.
        return false;
    }

    private static Transform Window(Transform part)
    {
        while (part.parent != null && part.parent.name != "Canvas")
        {
            part = part.parent;
        }
        return part;
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', 3);
        switch (words[0])
        {
            case "":
                break;
            case "click":
                Find<Button>(words[1])?.onClick.Invoke();
                break;
            case "toggle":
                var toggle = Find<Toggle>(words[1]);
                if (toggle != null)
                {
                    toggle.isOn = !toggle.isOn;
                }
                break;
            case "type":
                var field = Find<InputField>(words[1]);
                if (field != null)
                {
                    field.text = words.Length > 2 ? words[2] : string.Empty;
                }
                break;
            default:
                Console.WriteLine("commands: click <name>, toggle <name>, type <name> <text>");
                break;
        }
    }

    private static T Find<T>(string name) where T : Selectable
    {
        var covers = Covers();
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name && Reachable(c, covers));
        if (found == null)
        {
            Console.WriteLine("no " + typeof(T).Name + " named " + name + " that a user can reach");
        }
        return found;
    }
}
