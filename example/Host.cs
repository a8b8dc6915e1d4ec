using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's and the player's part: each command is what a player or the engine does.
///   tap PATH            a touch on the object at PATH (names from a root, joined by '/')
///   back                the back key
///   wait SECONDS        lets game time pass
///   contact PATH | PATH the physics engine reports a contact (a trigger when either is one);
///                       "exit" after the second path ends a trigger contact
///   show                the state: state machines, panels, score, texts, what can be tapped
///   quit
/// </summary>
public class Host
{
    readonly TextWriter output;

    public Host(TextWriter output)
    {
        this.output = output;
    }

    public static GameObject Find(string path)
    {
        string[] names = path.Trim().Trim('/').Split('/');
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            if (NameOf(root) != names[0]) continue;
            Transform found = root;
            foreach (string name in names.Skip(1))
            {
                found = found.Cast<Transform>().FirstOrDefault(child => NameOf(child) == name);
                if (found == null) break;
            }
            if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
        }
        return null;
    }

    /// <summary>An object's name, with "[i]" after it when earlier siblings share the name.</summary>
    static string NameOf(Transform t)
    {
        if (t.parent == null) return t.gameObject.name;
        int same = t.parent.Cast<Transform>().TakeWhile(s => s != t).Count(s => s.gameObject.name == t.gameObject.name);
        return same == 0 ? t.gameObject.name : t.gameObject.name + "[" + same + "]";
    }

    static GameObject Require(string path)
    {
        GameObject go = Find(path);
        if (go == null) throw new ArgumentException("No active object at " + path);
        return go;
    }

    /// <summary>Runs one command; false once the player quits.</summary>
    public bool Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return true;
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "tap":
                EventSystem.Tap(Require(argument));
                PlayerLoop.RunFrame();
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                PlayerLoop.RunFrame();
                break;
            case "wait":
                Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "contact":
                Contact(argument);
                PlayerLoop.RunFrame();
                break;
            case "show":
                Show();
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + command);
                break;
        }
        // Unity's player ends when the game quits.
        return !Application.QuitRequested;
    }

    /// <summary>
    /// Lets game time pass frame by frame; the requests that a frame started to the servers are
    /// answered before the next one (bounded), so a reply never waits on how fast frames run.
    /// </summary>
    public static void Wait(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end - 1e-5f)
        {
            PlayerLoop.RunFrame();
            WWW.WaitForPending(5000);
        }
    }

    static void Contact(string argument)
    {
        string[] parts = argument.Split('|');
        string second = parts[1].Trim();
        bool exit = second.EndsWith(" exit");
        if (exit) second = second.Substring(0, second.Length - 5);
        Collider2D a = Require(parts[0]).GetComponent<Collider2D>();
        Collider2D b = Require(second).GetComponent<Collider2D>();
        if (exit) PhysicsHost.Trigger(a, b, false);
        else if (a.isTrigger || b.isTrigger) PhysicsHost.Trigger(a, b, true);
        else PhysicsHost.Collide(a, b);
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + NameOf(t);
    }

    void Show()
    {
        output.WriteLine("scene " + UnityEngine.SceneManagement.SceneManager.CurrentScene);
        foreach (States.StateMachine machine in UnityEngine.Object.FindObjectsOfType<States.StateMachine>())
            if (machine.GetComponent<Ball>() == null)
                output.WriteLine("state " + machine.gameObject.name + ": " + machine.CurrentStateID);
        UIPanelManager panels = UnityEngine.Object.FindObjectOfType<UIPanelManager>();
        if (panels != null)
        {
            var active = Enum.GetValues(typeof(UIPanelManager.UIPanels)).Cast<UIPanelManager.UIPanels>()
                .Where(p => p != UIPanelManager.UIPanels.kCount && panels.GetPanel(p) != null
                    && panels.GetPanel(p).Any(o => o != null && o.activeInHierarchy));
            output.WriteLine("panels: " + string.Join(", ", active));
        }
        PotionaryGame game = PotionaryGame.Get;
        if (game != null && game.Level != null)
            output.WriteLine("level " + (game.Level.Index + 1) + ": score " + game.ScoreManager.CurrentScore
                + ", targets left " + game.RemainingTargetCount + ", balls " + game.Launcher.BallPoolSize);
        foreach (Ball ball in UnityEngine.Object.FindObjectsOfType<Ball>())
            output.WriteLine("ball " + PathOf(ball.transform) + ": colour " + ball.ColourType + ", " + ball.StateMachine.CurrentStateID);
        foreach (Funnel funnel in UnityEngine.Object.FindObjectsOfType<Funnel>())
            output.WriteLine("funnel " + PathOf(funnel.transform) + ": colour " + funnel.ColourType + ", left " + funnel.GetCurrentTargetCount()
                + (funnel.Physics != null ? ", physics " + PathOf(funnel.Physics.transform) : ""));
        foreach (Blocker blocker in UnityEngine.Object.FindObjectsOfType<Blocker>())
            output.WriteLine("blocker " + PathOf(blocker.transform) + ": colour " + blocker.ColourType);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(text.text))
                output.WriteLine("text " + PathOf(text.transform) + ": " + text.text.Replace("\n", " "));
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.GetComponent<IPointerClickHandler>() != null || t.GetComponent<IPointerDownHandler>() != null)
                output.WriteLine("tap " + PathOf(t));
    }
}
