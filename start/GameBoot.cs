using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Boots the game as Unity would (scene table, scene 0, frames) and runs the typed commands of the start.
/// Tests boot the game through this class too.
/// </summary>
public class GameBoot
{
    /// <summary>Frames in a row with nothing loading or waiting before `wait` returns.</summary>
    public const int IdleFrames = 60;
    public const int WaitCap = 9000;

    /// <summary>Each returns true while something is loading or waiting on the server.</summary>
    public readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();

    public string DataDir { get; private set; }

    public GameServer.Server Server { get; private set; }

    /// <summary>serverAddress (HOST:PORT): the stand-in game server to share, opened there unless one listens there already.</summary>
    public static GameBoot Boot(string dataDir, string serverAddress = null)
    {
        GameBoot game = new GameBoot();
        game.DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(game.DataDir);
        Host.Reset(game.DataDir);
        // The game's bundle state is static, as in a player: a new boot in the same process (tests) clears it as the reset scene does.
        GameObject downloader = new GameObject("AssetBundleDownloader", typeof(AssetBundleDownloader));
        AssetBundleDownloader.Reset();
        UnityEngine.Object.DestroyImmediate(downloader);
        AssetBundleManager.Reset();
        AssetLoader.ClearCache();
        game.Server = new GameServer.Server();
        game.Server.Start(game.DataDir, serverAddress);
        BestHTTP.HTTPManager.Proxy = game.Server.BaseUri;
        PhotonNetwork.ResetStandIn();
        SceneTable.Fill();
        game.BusyChecks.Add(() => Host.IsLoading);
        game.BusyChecks.Add(() => BestHTTP.HTTPManager.PendingRequests > 0);
        game.BusyChecks.Add(() => WorldManager.HasInstance() && !WorldManager.GetInstance.IsReady);
        game.BusyChecks.Add(() => ScreenManager.HasInstance() && ScreenManager.GetInstance.IsInTransition);
        game.BusyChecks.Add(() => AssetBundleDownloader.HasInstance() && AssetBundleDownloader.GetInstance.isActiveAndEnabled && AssetBundleDownloader.GetInstance.IsInProcess);
        game.BusyChecks.Add(() => UnityEngine.Object.FindObjectOfType<AssetBundleSceneController>() is AssetBundleSceneController c && c.enabled);
        // Scene 0 is built on the first frame, so a test may set up the server before it.
        Host.LoadFirstScene();
        return game;
    }

    public void Stop()
    {
        Server.Stop();
    }

    public bool IsBusy()
    {
        return BusyChecks.Any(check => check());
    }

    /// <summary>Runs one typed command and returns what it prints.</summary>
    public string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] rest = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "frames":
                for (int i = int.Parse(rest[0]); i > 0; i--)
                {
                    // Paced as wait is, so the frames do not outrun the server's answers.
                    if (IsBusy())
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    Host.Frame();
                }
                return "frame " + Host.FrameCount;
            case "wait":
                return Wait();
            case "tap":
                Host.Tap();
                Host.Frames(2);
                return "tapped";
            case "drag":
                int dragFrames = rest.Length > 2 ? int.Parse(rest[2]) : 10;
                Host.Drag(new Vector2((float)Convert(rest[0], typeof(float)), (float)Convert(rest[1], typeof(float))), dragFrames);
                Host.Frames(dragFrames + 3);
                return "dragged";
            case "call":
                return Call(rest[0], rest.Skip(1).ToArray());
            case "text":
                return Text(rest[0], string.Join(" ", rest.Skip(1)));
            case "show":
                return rest.Length > 0 ? Show(rest[0]) : Show();
            case "press":
                return Press(rest[0]);
            default:
                return "unknown command: " + words[0] + " (frames N, wait, tap, call Type[#N].Method [args], text Type[#N].Field words, show [Type], press Type[#N].Field, quit)";
        }
    }

    /// <summary>Runs frames until nothing is loading or waiting for a while (capped), then tells what changed.</summary>
    public string Wait()
    {
        string before = Show();
        int idle = 0;
        for (int i = 0; i < WaitCap && idle < IdleFrames; i++)
        {
            bool busy = IsBusy();
            idle = busy ? 0 : idle + 1;
            if (busy)
            {
                // Lets the server's thread answer: frames run faster than real time.
                System.Threading.Thread.Sleep(1);
            }
            Host.Frame();
        }
        string[] old = before.Split('\n');
        string[] now = Show().Split('\n');
        StringBuilder changes = new StringBuilder();
        foreach (string gone in old.Except(now))
        {
            changes.AppendLine("- " + gone);
        }
        foreach (string added in now.Except(old))
        {
            changes.AppendLine("+ " + added);
        }
        return changes.Length == 0 ? "no change" : changes.ToString().TrimEnd();
    }

    /// <summary>The active scene, loaded scenes, the current menu, open dialogs and every active non-empty Text.</summary>
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        UnityEngine.SceneManagement.Scene active = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        text.AppendLine("scene: " + active.name);
        List<string> loaded = new List<string>();
        for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
        {
            loaded.Add(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
        }
        text.AppendLine("loaded: " + string.Join(", ", loaded));
        UIMenu menu = UIMenuManager.HasInstance() ? UIMenuManager.GetInstance.CurrentMenu : null;
        text.AppendLine("menu: " + (menu != null ? menu.MenuType.ToString() : ""));
        List<string> dialogs = Live<ADialog>().Where(d => d.gameObject.activeInHierarchy).Select(d => d.GetType().Name).ToList();
        text.AppendLine("dialogs: " + string.Join(", ", dialogs));
        // The music playing and the sound effect of SoundManager's pool played last.
        if (SoundManager.HasInstance())
        {
            AudioSource bgm = SoundManager.GetInstance.BGMAudioSource;
            AudioSource se = Host.LastPlayed(SoundManager.GetInstance.GetComponentsInChildren<AudioSource>(true).Where(a => a.name.StartsWith("SEAudioSource")));
            text.AppendLine("sound: bgm " + (bgm.isPlaying ? bgm.clip.name : "none") + ", last se " + (se != null ? se.clip.name : "none"));
        }
        foreach (UnityEngine.UI.Text label in Live<UnityEngine.UI.Text>())
        {
            if (label.gameObject.activeInHierarchy && label.enabled && !string.IsNullOrEmpty(label.text))
            {
                text.AppendLine(Host.PathOf(label.transform) + ": " + label.text.Replace("\n", " "));
            }
        }
        if (Host.GUILines.Count > 0)
        {
            text.AppendLine("gui:").AppendLine("  " + string.Join("\n  ", Host.GUILines));
        }
        return text.ToString().TrimEnd();
    }

    /// <summary>The live components of that type, numbered in the order `call Type#N.Method` counts them, each with its
    /// path and the active texts below it.</summary>
    public string Show(string typeName)
    {
        StringBuilder text = new StringBuilder();
        List<Component> live = LiveOf(FindType(typeName));
        for (int i = 0; i < live.Count; i++)
        {
            IEnumerable<string> labels = live[i].GetComponentsInChildren<UnityEngine.UI.Text>(true)
                .Where(l => l.gameObject.activeInHierarchy && l.enabled && !string.IsNullOrEmpty(l.text)).Select(l => l.text.Replace("\n", " "));
            text.AppendLine("#" + (i + 1) + " " + Host.PathOf(live[i].transform) + (live[i].gameObject.activeInHierarchy ? "" : " (inactive)")
                + ": " + string.Join(" | ", labels));
        }
        return live.Count == 0 ? "no live " + typeName : text.ToString().TrimEnd();
    }

    /// <summary>Invokes a method of the live component of that type (the Nth of them for Type#N), as a button wired in
    /// the editor would. A last text argument takes the rest of the line.</summary>
    public string Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        Type type = FindType(TypeName(target.Substring(0, dot)));
        string name = target.Substring(dot + 1);
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name && (m.GetParameters().Length == args.Length || m.GetParameters().Length > 0 && m.GetParameters().Length < args.Length
                && m.GetParameters().Last().ParameterType == typeof(string)))
            .OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1).ThenBy(m => m.IsPublic ? 0 : 1).FirstOrDefault();
        if (method == null)
        {
            return "no method " + target + " with " + args.Length + " arguments";
        }
        int count = method.GetParameters().Length;
        if (count < args.Length)
        {
            args = args.Take(count - 1).Append(string.Join(" ", args.Skip(count - 1))).ToArray();
        }
        Component owner = method.IsStatic ? null : Find(type, Index(target.Substring(0, dot)));
        if (!method.IsStatic && owner == null)
        {
            return "no live " + type.Name;
        }
        object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result = method.Invoke(owner, values);
        if (result is System.Collections.IEnumerator routine && owner is MonoBehaviour behaviour)
        {
            behaviour.StartCoroutine(routine);
            result = null;
        }
        Host.Frame();
        return "called " + target + (result != null ? " -> " + result : "");
    }

    /// <summary>Sets the text of a Text or input field, as typing would.</summary>
    public string Text(string target, string words)
    {
        int dot = target.LastIndexOf('.');
        Type type = FindType(TypeName(target.Substring(0, dot)));
        string name = target.Substring(dot + 1);
        Component owner = Find(type, Index(target.Substring(0, dot)));
        if (owner == null)
        {
            return "no live " + type.Name;
        }
        const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        FieldInfo field = type.GetField(name, flags);
        PropertyInfo property = field == null ? type.GetProperty(name, flags) : null;
        object value = field != null ? field.GetValue(owner) : property?.GetValue(owner);
        if (value is UnityEngine.UI.Text label)
        {
            label.text = words;
        }
        else if (field != null && field.FieldType == typeof(string))
        {
            field.SetValue(owner, words);
        }
        else if (property != null && property.PropertyType == typeof(string))
        {
            property.SetValue(owner, words);
        }
        else
        {
            return "no text field " + target;
        }
        Host.Frame();
        return "typed " + target;
    }

    /// <summary>Presses the button in a field (a Button or its object) of the live component of that type (the Nth for
    /// Type#N) as a tap on it would: each click handler of its object hears the click.</summary>
    public string Press(string target)
    {
        int dot = target.LastIndexOf('.');
        Type type = FindType(TypeName(target.Substring(0, dot)));
        Component owner = Find(type, Index(target.Substring(0, dot)));
        FieldInfo field = type.GetField(target.Substring(dot + 1), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        object value = owner != null && field != null ? field.GetValue(owner) : null;
        GameObject button = value is Component component ? component.gameObject : value as GameObject;
        UnityEngine.EventSystems.IPointerClickHandler[] handlers = button != null && button.activeInHierarchy ? button.GetComponents<UnityEngine.EventSystems.IPointerClickHandler>() : null;
        if (handlers == null || handlers.Length == 0)
        {
            return "no active button " + target;
        }
        // Heard when a handler or a click listener other than the click sound is on the button (else only `call` reaches it).
        bool heard = handlers.Any(h => !(h is UIButtonSound) && !(h is UnityEngine.UI.Button b && ((List<Delegate>)typeof(UnityEngine.Events.UnityEventBase)
            .GetProperty("Listeners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b.onClick)).All(d => d.Target is UIButtonSound)));
        foreach (UnityEngine.EventSystems.IPointerClickHandler handler in handlers)
        {
            handler.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { pointerPress = button });
        }
        Host.Frame();
        return heard ? "pressed " + target : "pressed " + target + ": no handler but its click sound heard it (reach its method with call)";
    }

    /// <summary>Every live component of type T, active ones first.</summary>
    public static List<T> Live<T>() where T : Component
    {
        return Host.AllObjects().SelectMany(o => o.GetComponents<T>()).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ToList();
    }

    /// <summary>The live components of that type: active ones first, then the ones in the scene loaded last (the open
    /// menu's), then instantiated ones (listed rows, shown buttons) before their template.</summary>
    public static List<Component> LiveOf(Type type)
    {
        return Host.AllObjects().SelectMany(o => o.GetComponents(type)).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1)
            .ThenByDescending(c => SceneOrder(c.gameObject)).ThenBy(c => c.name.EndsWith("(Clone)") ? 0 : 1).ToList();
    }

    /// <summary>The Nth (from 1) of the live components of that type, in LiveOf's order.</summary>
    public static Component Find(Type type, int index = 1)
    {
        return LiveOf(type).Skip(index - 1).FirstOrDefault();
    }

    // "Type#N" names the Nth live component of Type; "Type" the first.
    static string TypeName(string target)
    {
        return target.Split('#')[0];
    }

    static int Index(string target)
    {
        return target.Contains('#') ? int.Parse(target.Split('#')[1]) : 1;
    }

    static int SceneOrder(GameObject owner)
    {
        for (int i = UnityEngine.SceneManagement.SceneManager.sceneCount - 1; i >= 0; i--)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i) == owner.scene)
            {
                return i;
            }
        }
        return -1;
    }

    static Type FindType(string name)
    {
        Type type = typeof(ASceneController).Assembly.GetType(name) ?? typeof(Host).Assembly.GetType(name);
        if (type == null)
        {
            throw new ArgumentException("no type " + name);
        }
        return type;
    }

    static object Convert(string text, Type type)
    {
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
    }
}
