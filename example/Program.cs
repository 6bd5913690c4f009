// The start: what Unity itself does for the program. It applies the settings, starts the
// outside servers' stand-ins on loopback, registers the scene builders, loads the first scene and
// runs frames, reading commands from its input and printing the texts of the active windows.
using System;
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

    /// <summary>The texts of each active window: a child of the canvas, or a popup.</summary>
    private static string Screen()
    {
        var windows = UnityEngine.Object.FindObjectsOfType<Text>()
            .Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text))
            .GroupBy(t => Window(t.transform));
        return string.Concat(windows.Select(w => "[" + w.Key.name + "] " + string.Join(" | ", w.Select(t => t.text)) + Environment.NewLine)) + "----";
    }

    private static Transform Window(Transform part)
    {
        while (part.parent != null && part.parent.name != "Canvas")
        {
            part = part.parent;
        }
        return part;
    }

    private static void Run(string line)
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

    private static T Find<T>(string name) where T : Component
    {
        T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.name == name);
        if (found == null)
        {
            Console.WriteLine("no active " + typeof(T).Name + " named " + name);
        }
        return found;
    }
}
