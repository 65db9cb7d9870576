using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Doozy.Engine.UI;
using MelleLio.Game.Survivor;
using MelleLio.UI.Globals.Modal;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The player's hands and screen: click, drag, hover, point, scroll, press, axis, look, wait, screen, quit.
public class PlayerConsole
{
    public const float FrameTime = 1f / 30f;

    private readonly TextWriter output;
    private GameObject hovered;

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
            case "drag": Drag(rest); break;
            case "hover": Hover(rest); break;
            case "point": StandInDevice.MoveMouse(new Vector2(Number(words[0]), Number(words[1]))); EngineHost.Step(FrameTime); break;
            case "scroll": Scroll(words.Length > 1 ? rest.Substring(0, rest.LastIndexOf(' ')) : null, Number(words[words.Length - 1])); break;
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

    // A left click, or with "right" or "double" after the path the right button or a second click, sent to the target's own click handlers.
    public void Click(string line)
    {
        string path = line;
        var click = new PointerEventData { button = PointerEventData.InputButton.Left, clickCount = 1 };
        if (line.EndsWith(" right") || line.EndsWith(" double"))
        {
            path = line.Substring(0, line.LastIndexOf(' '));
            click.button = line.EndsWith(" right") ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left;
            click.clickCount = line.EndsWith(" double") ? 2 : 1;
        }
        GameObject target = Reach(path);
        if (target == null)
        {
            return;
        }
        click.position = ScreenPlace(target);
        if (!Send<IPointerClickHandler>(target, x => x.OnPointerClick(click)))
        {
            output.WriteLine("nothing to click at " + path);
            return;
        }
        EngineHost.Step(FrameTime);
    }

    // FROM's own begin-drag, drag and end-drag handlers, the pointer let go at TO's place on screen; "right" after the paths drags with the right button.
    public void Drag(string line)
    {
        bool right = line.EndsWith(" right");
        line = right ? line.Substring(0, line.Length - 6) : line;
        int split = line.IndexOf(' ');
        while (split > 0 && (Find(line.Substring(0, split)) == null || Find(line.Substring(split + 1)) == null))
        {
            split = line.IndexOf(' ', split + 1);
        }
        if (split < 0)
        {
            output.WriteLine("nothing to drag in " + line);
            return;
        }
        GameObject from = Reach(line.Substring(0, split));
        GameObject to = Find(line.Substring(split + 1));
        if (from == null)
        {
            return;
        }
        var drag = new PointerEventData { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left, position = ScreenPlace(from) };
        if (!Send<IBeginDragHandler>(from, x => x.OnBeginDrag(drag)))
        {
            output.WriteLine("nothing to drag at " + line.Substring(0, split));
            return;
        }
        drag.dragging = true;
        drag.position = ScreenPlace(to);
        MovePointer(to, drag);
        for (int i = 0; i < 3; i++)
        {
            EngineHost.Step(FrameTime);
            Send<IDragHandler>(from, x => x.OnDrag(drag));
        }
        Send<IEndDragHandler>(from, x => x.OnEndDrag(drag));
        EngineHost.Step(FrameTime);
    }

    // The pointer moves onto the target: exit on what it leaves, enter on what it comes onto, as Unity's EventSystem sends them.
    public void Hover(string path)
    {
        GameObject target = Reach(path);
        if (target == null)
        {
            return;
        }
        MovePointer(target, new PointerEventData { position = ScreenPlace(target) });
        EngineHost.Step(FrameTime);
    }

    private void MovePointer(GameObject target, PointerEventData pointer)
    {
        for (Transform node = hovered != null ? hovered.transform : null; node != null && !Under(target.transform, node); node = node.parent)
        {
            SendTo<IPointerExitHandler>(node.gameObject, x => x.OnPointerExit(pointer));
        }
        for (Transform node = target.transform; node != null && (hovered == null || !Under(hovered.transform, node)); node = node.parent)
        {
            SendTo<IPointerEnterHandler>(node.gameObject, x => x.OnPointerEnter(pointer));
        }
        hovered = target;
    }

    // The mouse wheel over the target (or over the world, without a path): DY steps up (less than zero: down).
    public void Scroll(string path, float delta)
    {
        StandInDevice.TurnWheel(delta);
        GameObject target = path != null ? Reach(path) : null;
        if (target != null && !Send<IScrollHandler>(target, x => x.OnScroll(new PointerEventData { position = ScreenPlace(target), scrollDelta = new Vector2(0f, delta) })))
        {
            output.WriteLine("nothing to scroll at " + path);
        }
        EngineHost.Step(FrameTime);
    }

    // The object the pointer can reach at that path: on screen, and not under the modal window while it shows (not as it hides).
    private GameObject Reach(string path)
    {
        GameObject target = Find(path);
        if (target == null)
        {
            output.WriteLine("nothing at " + path);
            return null;
        }
        UIModalWindow modal = UIModalWindow.Instance;
        Doozy.Engine.UI.VisibilityState shown = modal != null ? modal.GetComponent<UIView>().Visibility : Doozy.Engine.UI.VisibilityState.NotVisible;
        if ((shown == Doozy.Engine.UI.VisibilityState.Visible || shown == Doozy.Engine.UI.VisibilityState.Showing) && !Under(target.transform, modal.transform))
        {
            output.WriteLine("covered by the modal window: " + path);
            return null;
        }
        return target;
    }

    private static bool Under(Transform node, Transform ancestor)
    {
        while (node != null && node != ancestor)
        {
            node = node.parent;
        }
        return node != null;
    }

    // Where the object's rectangle has its middle on screen (a UI rectangle's position is its pivot's).
    private static Vector2 ScreenPlace(GameObject target)
    {
        Vector3 position = target.transform.position;
        if (target.transform is RectTransform rect)
        {
            Vector2 offset = Vector2.Scale(Vector2.Scale(new Vector2(0.5f, 0.5f) - rect.pivot, rect.rect.size), rect.lossyScale);
            return new Vector2(position.x + offset.x, position.y + offset.y);
        }
        return position;
    }

    // As Unity's EventSystem: the first object from the target up its parents with an enabled handler of that kind gets the event.
    private static bool Send<T>(GameObject target, System.Action<T> call) where T : class, IEventSystemHandler
    {
        for (Transform node = target.transform; node != null; node = node.parent)
        {
            if (SendTo(node.gameObject, call))
            {
                return true;
            }
        }
        return false;
    }

    // Each enabled handler of that kind on the object; what a handler throws is logged and the run goes on.
    private static bool SendTo<T>(GameObject target, System.Action<T> call) where T : class, IEventSystemHandler
    {
        bool sent = false;
        foreach (T handler in target.GetComponents<T>())
        {
            if (!(handler is Behaviour behaviour) || behaviour.isActiveAndEnabled)
            {
                sent = true;
                try
                {
                    call(handler);
                }
                catch (System.Exception e)
                {
                    EngineHost.ReportException(e);
                }
            }
        }
        return sent;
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

    // A shortcut for walking up to it: stand the player a step away from the object and face it.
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
        if (!node.gameObject.activeInHierarchy || PathName(node) != names[index] || (onScreen && Hidden(node)))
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

    // The object's name in a path: the second and later of same-named siblings are Name#2, Name#3.
    private static string PathName(Transform node)
    {
        int order = 1;
        GameObject[] roots = node.parent == null ? node.gameObject.scene.GetRootGameObjects() : null;
        for (int i = 0; i < (roots != null ? roots.Length : node.parent.childCount); i++)
        {
            Transform sibling = roots != null ? roots[i].transform : node.parent.GetChild(i);
            if (sibling == node)
            {
                break;
            }
            order += sibling.name == node.name ? 1 : 0;
        }
        return order == 1 ? node.name : node.name + "#" + order;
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
                    Collect(root.transform, PathName(root.transform), false, lines);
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
            Collect(child, path + "/" + PathName(child), underCanvas, lines);
        }
    }
}
