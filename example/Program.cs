// Plays the engine's part: builds the two scenes, runs frames and turns stdin commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.GM;
using FrameWork;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Every number is parsed and printed with the invariant culture, so "0.5" reads and prints the
    /// same on any machine locale.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// Reads option pairs, sets the screen size, safe area and data folder, registers both scene
    /// builders, loads "Loading" and runs one frame. It then echoes and runs each stdin line until
    /// "quit" or end of input. Options are read two at a time, so a last option with no value is
    /// ignored. An unknown option prints an error and returns before anything is built.
    /// </summary>
    public static void Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Screen.width = 750;
        Screen.height = 1334;
        string safe = null, data = "data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--width": Screen.width = int.Parse(args[i + 1], Inv); break;
                case "--height": Screen.height = int.Parse(args[i + 1], Inv); break;
                case "--safe": safe = args[i + 1]; break;
                case "--data": data = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown argument " + args[i]); return;
            }
        }
        // With no --safe, the safe area is the whole screen: 750×1334 gives "0,0,750,1334". --safe
        // needs four comma-separated numbers, read as x, y, width and height; with fewer, s[3] is
        // out of range and Main throws.
        float[] s = (safe ?? "0,0," + Screen.width + "," + Screen.height).Split(',').Select(F).ToArray();
        Screen.safeArea = new Rect(s[0], s[1], s[2], s[3]);
        // A relative --data path is resolved against the current directory. The folder is created
        // before any scene loads, and creating it is a no-op if it already exists.
        Application.persistentDataPath = Path.GetFullPath(data);
        Directory.CreateDirectory(Application.persistentDataPath);

        StandIn.RegisterScene("Loading", BuildLoading);
        StandIn.RegisterScene("MainScene", BuildMainScene);
        SceneManager.LoadScene("Loading");
        StandIn.RunFrames(1);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries turns "click   A" into ["click", "A"], and a blank line gives no
            // words, so it is skipped without being echoed.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                continue;
            }
            // The command is echoed in its normalised form before it runs, so each command's
            // output follows it in the transcript.
            Console.WriteLine("> " + string.Join(" ", w));
            if (w[0] == "quit")
            {
                break;
            }
            // A failing command is printed to stderr and the loop goes on, e.g. "wait x" throws
            // FormatException, and "click" with no name throws in Target on the null path.
            try
            {
                Run(w);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }
        Application.Quit();
    }

    static void BuildLoading()
    {
        Loading loading = new GameObject("Loading").AddComponent<Loading>();
        // This Button is what lets the command "click Loading" call Loading.LoadScene.
        loading.gameObject.AddComponent<Button>().onClick.AddListener(loading.LoadScene);
        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<DontDestroyOnLoad>();
    }

    /// <summary>
    /// UIManager puts panels under the object named "SafeArea" and falls back to "Canvas", so these
    /// names must stay as they are.
    /// </summary>
    static void BuildMainScene()
    {
        new GameObject("GameRoot").AddComponent<GameRoot>();
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
        // The canvas sits at the screen centre, e.g. (375, 667) for 750×1334.
        canvas.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        canvas.AddComponent<CanvasScaler>();
        canvas.AddComponent<MatchScreen>();
        GameObject background = new GameObject("Background", typeof(RectTransform));
        background.transform.SetParent(canvas.transform, false);
        background.AddComponent<BackgroundMatchScreen>();
        GameObject safeArea = new GameObject("SafeArea", typeof(RectTransform));
        safeArea.transform.SetParent(canvas.transform, false);
        safeArea.AddComponent<MatchSaveArea>();
    }

    /// <summary>
    /// click, type and gm run one frame afterwards, but not when their target is missing. wait,
    /// frames and swipe run their own frames, and show and unknown commands run none.
    /// </summary>
    static void Run(string[] w)
    {
        string name = w.Length > 1 ? w[1] : null;
        switch (w[0])
        {
            case "click":
                Button button = Target<Button>(name);
                if (button == null)
                {
                    return;
                }
                button.onClick.Invoke();
                break;
            case "type":
                InputField field = Target<InputField>(name);
                if (field == null)
                {
                    return;
                }
                // The text is every word after the name, joined by single spaces, so "type Field a
                // b" sets "a b".
                field.text = string.Join(" ", w.Skip(2));
                // Setting text does not raise onEndEdit, so it is invoked by hand with the new
                // text.
                field.onEndEdit.Invoke(field.text);
                break;
            case "gm":
                // Looks up a public static GMFunc method by exact name. Only a first parameter is
                // filled, from the third word converted to its type, so a method with more
                // parameters makes Invoke throw. A missing third word becomes null, which cannot
                // be converted to a value type.
                MethodInfo method = typeof(GMFunc).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
                if (method == null)
                {
                    Console.WriteLine("no " + name);
                    return;
                }
                ParameterInfo[] ps = method.GetParameters();
                method.Invoke(null, ps.Length == 0 ? null : new[] { Convert.ChangeType(w.Length > 2 ? w[2] : null, ps[0].ParameterType, Inv) });
                break;
            case "wait":
                // Seconds are turned into frames at 60 per second: "wait 0.5" gives 30 frames, and
                // "wait 0.01" gives 0.6, which rounds to 1.
                StandIn.RunFrames((int)Math.Round(F(name) * 60));
                return;
            case "frames":
                StandIn.RunFrames(int.Parse(name, Inv));
                return;
            case "swipe":
                Vector3 a = new Vector3(F(w[1]), F(w[2]), 0), b = new Vector3(F(w[3]), F(w[4]), 0);
                // Three frames: button held at a, held at b, then released at b. Four coordinates
                // are required, or w[4] throws.
                foreach ((bool held, Vector3 at) in new[] { (true, a), (true, b), (false, b) })
                {
                    Input.SetMouse(held, at);
                    StandIn.RunFrames(1);
                }
                return;
            case "show":
                // With no name, every root is listed. With a path, only that object's subtree is
                // listed. If the path is not found, Target prints "no …", the null is filtered out
                // and nothing else is printed.
                Transform[] roots = name == null ? StandIn.Roots.Select(r => r.transform).ToArray() : new[] { Target<Transform>(name) };
                foreach ((Transform t, int depth) in roots.Where(r => r != null).SelectMany(r => Active(r, 0)))
                {
                    Console.WriteLine(new string(' ', depth * 2) + t.gameObject.name + Describe(t));
                }
                return;
            default:
                Console.WriteLine("unknown command " + w[0]);
                return;
        }
        StandIn.RunFrames(1);
    }

    // Active objects depth first, with their depth below t.
    static IEnumerable<(Transform, int)> Active(Transform t, int depth)
    {
        // An inactive object stops the walk, so none of its children are yielded even if they are
        // active themselves.
        if (!t.gameObject.activeInHierarchy)
        {
            yield break;
        }
        yield return (t, depth);
        for (int i = 0; i < t.childCount; i++)
        {
            foreach ((Transform, int) c in Active(t.GetChild(i), depth + 1))
            {
                yield return c;
            }
        }
    }

    // The first active object named as the path's last part, with the other parts among its ancestors, and its T.
    static T Target<T>(string path) where T : Component
    {
        string[] parts = path.Split('/');
        foreach ((Transform t, int _) in StandIn.Roots.ToList().SelectMany(r => Active(r.transform, 0)))
        {
            // k walks the path's earlier parts from the last back to the first. Each ancestor
            // whose name equals parts[k] moves k down, and other ancestors are skipped. For
            // "Canvas/OkBtn", k starts at 0 and drops to -1 at an ancestor named Canvas. A
            // one-part path starts at k = -1, so any object with that name matches.
            int k = parts.Length - 2;
            for (Transform p = t.parent; p != null && k >= 0; p = p.parent)
            {
                k -= p.gameObject.name == parts[k] ? 1 : 0;
            }
            if (k < 0 && t.gameObject.name == parts[parts.Length - 1])
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
                // The first object whose path matches ends the search even if it lacks T, so later
                // objects with the same path are not tried.
                break;
            }
        }
        Console.WriteLine("no " + path);
        return null;
    }

    static string Describe(Transform t)
    {
        Text text = t.GetComponent<Text>();
        Image image = t.GetComponent<Image>();
        CanvasScaler scaler = t.GetComponent<CanvasScaler>();
        RectTransform rt = t as RectTransform;
        // True when any anchor coordinate differs from the centre value 0.5.
        bool anchored = rt != null && (rt.anchorMin.x != 0.5f || rt.anchorMin.y != 0.5f || rt.anchorMax.x != 0.5f || rt.anchorMax.y != 0.5f);
        // Text is quoted with newlines shown as \n. An image shows its sprite name, its alpha to
        // two places, and "grey" when red is below 1. Scale and position are shown only when not 1
        // and not at the origin, and position is skipped for roots.
        return (text != null ? " \"" + (text.text ?? "").Replace("\n", "\\n") + "\"" : "")
            + (image != null ? " [" + (image.sprite != null ? image.sprite.name : "none") + " a=" + R(image.color.a, 2) + (image.color.r < 1 ? " grey" : "") + "]" : "")
            + (scaler != null ? " match=" + R(scaler.matchWidthOrHeight, 3) : "")
            + (t.localScale.x != 1 ? " scale=" + R(t.localScale.x, 3) : "")
            + (t.parent != null && (t.localPosition.x != 0 || t.localPosition.y != 0) ? " pos=(" + R(t.localPosition.x, 3) + "," + R(t.localPosition.y, 3) + ")" : "")
            + (anchored ? " anchors=(" + R(rt.anchorMin.x, 3) + "," + R(rt.anchorMin.y, 3) + ")-(" + R(rt.anchorMax.x, 3) + "," + R(rt.anchorMax.y, 3) + ")" : "");
    }

    static float F(string s) => float.Parse(s, Inv);

    /// <summary>
    /// Rounds, then formats invariantly: R(0.12345f, 3) gives "0.123".
    /// </summary>
    static string R(float v, int places) => Math.Round(v, places).ToString(Inv);
}
