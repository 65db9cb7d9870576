using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The player's hands and screen: click, press, axis, look, wait, screen, quit.
public class PlayerConsole
{
    public const float FrameTime = 1f / 30f;

    private readonly TextWriter output;

    public bool Ended { get; private set; }

    public PlayerConsole(TextWriter output)
    {
        this.output = output;
    }

    public void Execute(string line)
    {
        line = line.Trim();
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        string[] words = rest.Split(' ');
        switch (verb)
        {
            case "": break;
            case "click": Click(rest); break;
            case "press": Press(words[0], words.Length > 1 ? Number(words[1]) : 0f); break;
            case "axis": StandInDevice.SetAxis(words[0], Number(words[1])); EngineHost.Step(FrameTime); break;
            case "look": Look(rest); break;
            case "wait": EngineHost.Run(Number(rest), FrameTime); break;
            case "screen": Screen(); break;
            case "quit": Ended = true; break;
            default: output.WriteLine("unknown command: " + verb); break;
        }
        if (EngineHost.QuitRequested)
        {
            Ended = true;
        }
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    public void Click(string path)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            output.WriteLine("nothing at " + path);
            return;
        }
        var click = new PointerEventData();
        var toggle = target.GetComponent<Toggle>();
        if (toggle != null)
        {
            toggle.OnPointerClick(click);
        }
        else if (target.GetComponent<Button>() != null)
        {
            target.GetComponent<Button>().OnPointerClick(click);
        }
        else
        {
            output.WriteLine("nothing to click at " + path);
            return;
        }
        EngineHost.Step(FrameTime);
    }

    // An action name (they have underscores), or a key by its name (W, UpArrow, Escape): the raw key a rebinding listens for.
    public void Press(string action, float seconds)
    {
        if (!action.Contains("_") && System.Enum.TryParse(action, true, out KeyCode key))
        {
            StandInDevice.PressKey(key);
            EngineHost.Step(FrameTime);
            return;
        }
        if (seconds <= 0f)
        {
            StandInDevice.Tap(action);
            EngineHost.Step(FrameTime);
        }
        else
        {
            StandInDevice.Hold(action);
            EngineHost.Run(seconds, FrameTime);
            StandInDevice.Release(action);
        }
        EngineHost.Step(FrameTime);
    }

    // The game has no walking of its own: stand the player a step away from the object and face it, as a player walking up to it would.
    public void Look(string path)
    {
        GameObject target = Find(path);
        SurvivorCore player = SurvivorCore.Instance;
        if (target == null || player == null)
        {
            output.WriteLine("nothing to look at " + path);
            return;
        }
        Vector3 goal = target.transform.position;
        Vector3 away = player.transform.position - goal;
        away.y = 0f;
        away = away.sqrMagnitude < 0.01f ? -Vector3.forward : away.normalized;
        player.transform.position = new Vector3(goal.x, player.transform.position.y, goal.z) + away * 1.2f;
        Vector3 flat = goal - player.transform.position;
        flat.y = 0f;
        player.transform.rotation = Quaternion.LookRotation(flat);
        Transform head = player.CameraContainerInstance != null ? player.CameraContainerInstance : player.transform;
        Vector3 toGoal = goal - head.position;
        float pitch = -(float)System.Math.Atan2(toGoal.y, new Vector2(toGoal.x, toGoal.z).magnitude) * Mathf.Rad2Deg;
        head.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        EngineHost.Step(FrameTime);
    }

    // The active object at that hierarchy path; onScreen: not inside a hidden view or disabled canvas, as the player would see it.
    public static GameObject Find(string path, bool onScreen = true)
    {
        string[] names = path.Split('/');
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (!scene.isLoaded)
            {
                continue;
            }
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                GameObject found = Find(root.transform, names, 0, onScreen);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    private static GameObject Find(Transform node, string[] names, int index, bool onScreen)
    {
        if (!node.gameObject.activeInHierarchy || node.name != names[index] || (onScreen && Hidden(node)))
        {
            return null;
        }
        if (index == names.Length - 1)
        {
            return node.gameObject;
        }
        for (int i = 0; i < node.childCount; i++)
        {
            GameObject found = Find(node.GetChild(i), names, index + 1, onScreen);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // A hidden view or a disabled canvas keeps its objects active but off the screen.
    private static bool Hidden(Transform node)
    {
        var view = node.GetComponent<UIView>();
        var canvas = node.GetComponent<Canvas>();
        return (view != null && view.Visibility == Doozy.Engine.UI.VisibilityState.NotVisible) || (canvas != null && !canvas.enabled);
    }

    // What is on screen: each active text and button under enabled canvases and shown views.
    public void Screen()
    {
        foreach (string line in ScreenLines())
        {
            output.WriteLine(line);
        }
    }

    public static List<string> ScreenLines()
    {
        var lines = new List<string>();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded)
            {
                foreach (GameObject root in scene.GetRootGameObjects())
                {
                    Collect(root.transform, root.name, false, lines);
                }
            }
        }
        return lines;
    }

    private static void Collect(Transform node, string path, bool underCanvas, List<string> lines)
    {
        if (!node.gameObject.activeInHierarchy)
        {
            return;
        }
        if (Hidden(node))
        {
            return;
        }
        underCanvas |= node.GetComponent<Canvas>() != null;
        if (underCanvas)
        {
            var text = node.GetComponent<TMP_Text>();
            var selectable = node.GetComponent<Selectable>();
            if (selectable is Toggle toggle)
            {
                lines.Add(path + " [toggle " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : ", disabled") + "]");
            }
            else if (selectable is Slider slider)
            {
                lines.Add(path + " [slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]");
            }
            else if (selectable is Button button)
            {
                lines.Add(path + " [button" + (button.interactable ? "" : ", disabled") + "]");
            }
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                lines.Add(path + ": " + text.text.Replace("\n", " | "));
            }
        }
        for (int i = 0; i < node.childCount; i++)
        {
            Transform child = node.GetChild(i);
            Collect(child, path + "/" + child.name, underCanvas, lines);
        }
    }
}
