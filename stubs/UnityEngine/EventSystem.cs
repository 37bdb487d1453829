// Stand-in for Unity's EventSystem and renderer: pointer input comes as text commands, and the
// screen is printed as text. Not Unity's API: the player and the tests drive it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class EventSystem
    {
        public const string Help = "commands: click PATH | drag PATH VALUE | type PATH TEXT | hover PATH | leave PATH | wait SECONDS | look | quit";

        /// <summary>The first active root with a Canvas.</summary>
        public static GameObject ScreenCanvas
        {
            get { return Engine.RootObjects.FirstOrDefault(r => r.GetComponent<Canvas>()); }
        }

        /// <summary>Runs one command; returns what the player says of it (empty when nothing).</summary>
        public static string Execute(string line)
        {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return "";
            string verb = parts[0];
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            string said;
            switch (verb)
            {
                case "look":
                    return "";
                case "quit":
                    Application.Quit();
                    return "";
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                        return "wait needs a number of seconds";
                    Engine.Run(seconds);
                    return "";
                case "click":
                    said = Pointer<IPointerClickHandler>(rest, true, h => h.OnPointerClick(new PointerEventData()));
                    break;
                case "hover":
                    said = Pointer<IPointerEnterHandler>(rest, false, h => h.OnPointerEnter(new PointerEventData()));
                    break;
                case "leave":
                    said = Pointer<IPointerExitHandler>(rest, false, h => h.OnPointerExit(new PointerEventData()));
                    break;
                case "drag":
                    said = Drag(rest);
                    break;
                case "type":
                    said = Type(rest);
                    break;
                default:
                    return "unknown command '" + verb + "'; " + Help;
            }
            Engine.Run(1);
            return said;
        }

        static bool Matches(GameObject go, string[] path, GameObject canvas)
        {
            Transform t = go.transform;
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject == canvas || (t.name != path[i] && t.name != path[i] + "(Clone)"))
                    return false;
            return true;
        }

        /// <summary>Finds the active object at PATH under the topmost active child of the canvas.</summary>
        static GameObject Resolve(string path, out string refusal)
        {
            refusal = null;
            GameObject canvas = ScreenCanvas;
            if (canvas == null)
            {
                refusal = "there is no screen canvas";
                return null;
            }
            string[] parts = path.Split('/');
            // Unity finds the object under the pointer by raycasting. Here only the last active
            // child of the canvas counts as on top, and a match anywhere else under the canvas is
            // refused as covered.
            GameObject top = canvas.transform.m_Children.Select(t => t.gameObject).LastOrDefault(g => g.activeInHierarchy);
            GameObject found = top == null ? null : Engine.Subtree(top).FirstOrDefault(g => g.activeInHierarchy && Matches(g, parts, canvas));
            if (found != null)
                return found;
            bool elsewhere = Engine.Subtree(canvas).Any(g => g.activeInHierarchy && Matches(g, parts, canvas));
            refusal = elsewhere ? "refused: " + path + " is covered by " + top.name : "no active object matches " + path;
            return null;
        }

        static List<T> Handlers<T>(GameObject go)
        {
            return go.components.Where(c => c is T && (!(c is Behaviour b) || b.enabled) && !c.m_Destroyed).Cast<T>().ToList();
        }

        /// <summary>Sends the event to the target's handlers, or to the nearest parent that has one, as Unity bubbles it.</summary>
        static string Pointer<T>(string path, bool selectableMayRefuse, Action<T> send)
        {
            GameObject target = Resolve(path, out string refusal);
            if (target == null)
                return refusal;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = Handlers<T>(t.gameObject);
                if (handlers.Count == 0)
                    continue;
                Selectable selectable = t.gameObject.GetComponent<Selectable>();
                // A non-interactable Selectable here stops the click for every handler on that
                // object. In Unity the event is still sent to each handler, and the built-in
                // Button ignores it itself when not interactable.
                if (selectableMayRefuse && selectable && !selectable.IsInteractable())
                    return "refused: " + path + " is not interactable";
                foreach (T handler in handlers)
                    send(handler);
                return "";
            }
            return "nothing at " + path + " takes that";
        }

        /// <summary>The interactable control of the type at PATH, or null with what the player says of it.</summary>
        static T Control<T>(string path, string kind, out string said) where T : Selectable
        {
            GameObject target = Resolve(path, out said);
            T control = target == null ? null : target.GetComponent<T>();
            if (target != null && !control)
                said = path + " is not " + kind;
            else if (control && !control.IsInteractable())
            {
                said = "refused: " + path + " is not interactable";
                control = null;
            }
            return control;
        }

        static string Drag(string args)
        {
            int space = args.LastIndexOf(' ');
            if (space < 0 || !float.TryParse(args.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                return "drag needs PATH VALUE";
            Slider slider = Control<Slider>(args.Substring(0, space), "a slider", out string said);
            if (!slider)
                return said;
            // Only end-drag handlers get an event here. A real Unity drag also sends pointer-down,
            // begin-drag and drag events on the way.
            slider.value = value;
            foreach (IEndDragHandler handler in Handlers<IEndDragHandler>(slider.gameObject))
                handler.OnEndDrag(new PointerEventData());
            return "";
        }

        static string Type(string args)
        {
            int space = args.IndexOf(' ');
            InputField field = Control<InputField>(space < 0 ? args : args.Substring(0, space), "an input field", out string said);
            if (!field)
                return said;
            // The whole text is set in one step, and no end-edit or submit event follows. In Unity
            // typing adds characters one by one, and end-edit fires when the field is left or
            // submitted.
            field.text = space < 0 ? "" : args.Substring(space + 1);
            return "";
        }

        /// <summary>The screen as text: each active object under the canvas, indented, with its UI and animator state.</summary>
        public static string DescribeScreen()
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat(CultureInfo.InvariantCulture, "--- screen at {0:F2} s; cursor {1}{2} ---\n", Time.time,
                Cursor.visible ? "shown" : "hidden", Cursor.Texture ? " (" + (Cursor.Texture.name.Length > 0 ? Cursor.Texture.name
                : Cursor.Texture.width + "x" + Cursor.Texture.height + " texture") + ")" : "");
            List<string> playing = Engine.RootObjects.SelectMany(Engine.Subtree).SelectMany(g => g.GetComponents<AudioSource>())
                .Where(a => a.isActiveAndEnabled && a.isPlaying)
                .Select(a => string.Format(CultureInfo.InvariantCulture, "{0}: {1} at {2:F2}{3}", a.name, a.clip.name, a.volume, a.loop ? ", looping" : "")).ToList();
            if (playing.Count > 0)
                text.Append("audio: ").Append(string.Join("; ", playing)).Append('\n');
            GameObject canvas = ScreenCanvas;
            if (canvas != null)
                Describe(canvas, 0, text);
            return text.ToString();
        }

        static void Describe(GameObject go, int depth, StringBuilder text)
        {
            text.Append(new string(' ', depth * 2)).Append(go.name);
            foreach (Component c in go.components)
            {
                if (c is Text label)
                {
                    text.Append(" \"").Append(label.text.Replace("\n", "\\n")).Append('"');
                    if (label.color != Text.defaultColor)
                        text.AppendFormat(" (colour #{0:X2}{1:X2}{2:X2})", (int)(label.color.r * 255), (int)(label.color.g * 255), (int)(label.color.b * 255));
                }
                else if (c is Button)
                    text.Append(" [button]");
                else if (c is Toggle toggle)
                    text.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
                else if (c is Slider slider)
                    text.AppendFormat(CultureInfo.InvariantCulture, " [slider {0:F2}]", slider.value);
                else if (c is InputField field)
                    text.Append(" [input \"").Append(field.text).Append("\"]");
                else if (c is Animator animator)
                    text.Append(" {").Append(animator.Describe()).Append('}');
                if (c is Selectable selectable && !selectable.IsInteractable())
                    text.Append(" (not interactable)");
            }
            text.Append('\n');
            foreach (Transform child in go.transform.m_Children)
                if (child.gameObject.activeInHierarchy)
                    Describe(child.gameObject, depth + 1, text);
        }
    }
}
