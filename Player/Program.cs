// The start: does Unity's part. Loads "Login", steps frames and takes commands from standard input, one a line.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Scenes.Register();
            // Unset, requests go to a loopback port where nothing listens, so no run reaches an address that the code names.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_HTTP_HOST")))
                Environment.SetEnvironmentVariable("GAME_HTTP_HOST", "127.0.0.1:9");
            string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (!string.IsNullOrEmpty(serverUrl))
                gConstant.LocalUrl = serverUrl;
            Engine.LoadScene("Login");
            Engine.Step();

            string line;
            while ((line = Console.ReadLine()) != null && !Engine.QuitRequested)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "quit")
                    break;
                try
                {
                    Console.Out.Write(Run(line));
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("command failed: " + line + ": " + e.Message);
                }
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one command and returns what it prints.</summary>
        public static string Run(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                case "wait":
                    Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
                    return "";
                case "click":
                    Engine.Click(Find(arg));
                    Engine.Step();
                    return "";
                case "drag":
                    // the finger goes down on the first object, a frame over each next one, and lifts: the release goes to the first
                    GameObject[] path = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(Find).ToArray();
                    if (Engine.Press(path[0]))
                    {
                        foreach (GameObject next in path.Skip(1))
                        {
                            Engine.MoveTo(next);
                            Engine.Step();
                        }
                        Engine.Lift(path[0]);
                    }
                    Engine.Step();
                    return "";
                case "key":
                    Engine.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                    Engine.Step();
                    return "";
                case "input":
                    Find(arg).GetComponent<UIInput>().value = parts.Length > 2 ? parts[2] : "";
                    return "";
                case "anim":
                    // A clip on a child the code has not reached yet: the placeholder rule makes it, as the code's GetChild/Find would.
                    int cut = arg.LastIndexOf('/');
                    GameObject target = cut > 0 && !Engine.AllObjects().Any(go => Engine.PathOf(go).EndsWith(arg))
                        ? Find(arg.Substring(0, cut)).transform.Find(arg.Substring(cut + 1)).gameObject : Find(arg);
                    Engine.SetClip(target.GetComponent<Animator>(), parts.Length > 2 ? parts[2] : "");
                    return "";
                case "event":
                    Engine.FireEvent(Find(arg), parts.Length > 2 ? parts[2] : "");
                    Engine.Step();
                    return "";
                case "screen":
                    return Screen();
                default:
                    throw new ArgumentException("unknown command");
            }
        }

        /// <summary>The active object whose path ends with PATH (the shortest such path).</summary>
        public static GameObject Find(string path)
        {
            GameObject found = Engine.AllObjects()
                .Where(go => go.activeInHierarchy)
                .Select(go => new { go, p = Engine.PathOf(go) })
                .Where(x => x.p == path || x.p.EndsWith("/" + path))
                .OrderBy(x => x.p.Length)
                .Select(x => x.go)
                .FirstOrDefault();
            if (found == null)
                throw new ArgumentException("no active object " + path);
            return found;
        }

        /// <summary>Every active object's path with its label text, sprite name, toggle or slider value.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in Engine.AllObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                sb.Append(Engine.PathOf(go));
                // GetComponents adds nothing, unlike GetComponent on a placeholder
                foreach (Component c in go.GetComponents<Component>())
                {
                    if (c is UILabel) sb.Append(" \"").Append(((UILabel)c).text).Append('"');
                    else if (c is UISprite && !string.IsNullOrEmpty(((UISprite)c).spriteName)) sb.Append(" sprite=").Append(((UISprite)c).spriteName);
                    else if (c is UIToggle) sb.Append(" toggle=").Append(((UIToggle)c).value);
                    else if (c is UISlider) sb.Append(" slider=").Append(((UISlider)c).value);
                }
                sb.Append('\n');
            }
            return sb.ToString();
        }
    }
}
