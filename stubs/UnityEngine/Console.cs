// Stand-in for Unity's screen, keyboard and mouse: the console commands that show the UI and act on it (show, click, type, choose, slide, key, mouse, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    // A component with an axis that the console's `slide` can set (a joystick, a radial slider...).
    public interface ISlidable { void Slide(float value); }

    public static partial class Host
    {
        // Extra lines for `show` (e.g. a drawing canvas prints the strings it drew, with mouse coordinates).
        public static event Action<TextWriter> onshow;
        internal static void ShowMore(TextWriter w) { onshow?.Invoke(w); }

        public static void RunConsole(TextReader input)
        {
            string line;
            while (!quitRequested && (line = input.ReadLine()) != null)
                if (!Execute(line)) break;
        }

        // Runs one command and then a few frames; false once `quit` was given.
        public static bool Execute(string line) { return UiConsole.Execute(line); }
    }

    static class UiConsole
    {
        static TextWriter Out { get { return Host.Out; } }

        internal static bool Execute(string line)
        {
            List<string> a = Words(line);
            if (a.Count == 0 || a[0].StartsWith("#")) return true;
            string cmd = a[0].ToLowerInvariant();
            try
            {
                switch (cmd)
                {
                    case "show": Show(); break;
                    case "click": if (Need(a, 2)) Click(a[1]); break;
                    case "type": if (Need(a, 2)) TypeInto(a[1], Rest(line, 2)); break;
                    case "choose": if (Need(a, 3)) Choose(a[1], a[2]); break;
                    case "slide": if (Need(a, 3)) Slide(a[1], a[2]); break;
                    case "key":
                        if (Need(a, 2) && Key(a[1], out KeyCode k)) { SetKey(k, true); Host.RunFrames(1); SetKey(k, false); }
                        break;
                    case "keydown": if (Need(a, 2) && Key(a[1], out KeyCode kd)) SetKey(kd, true); break;
                    case "keyup": if (Need(a, 2) && Key(a[1], out KeyCode ku)) SetKey(ku, false); break;
                    case "mouse":
                        if (Need(a, 3))
                        {
                            Input.mousePosition = new Vector3(Num(a[1]), Num(a[2]), 0);
                            PointerExit();
                        }
                        break;
                    case "press": Input.SetMouseButton(0, true); break;
                    case "release": Input.SetMouseButton(0, false); break;
                    case "wait": if (Need(a, 2)) Host.Wait(Num(a[1])); return true;
                    case "quit": Application.Quit(); return false;
                    default: Out.WriteLine("error: unknown command " + cmd); return true;
                }
            }
            catch (Exception e)
            {
                Out.WriteLine("error: " + cmd + ": " + (e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            Host.RunFrames(2);
            return true;
        }

        // Words split on spaces; "double quotes" keep a name with spaces together.
        static List<string> Words(string line)
        {
            List<string> r = new List<string>();
            StringBuilder w = null;
            bool quoted = false;
            foreach (char c in (line ?? "").Trim())
            {
                if (c == '"') { quoted = !quoted; w = w ?? new StringBuilder(); }
                else if (c == ' ' && !quoted) { if (w != null) r.Add(w.ToString()); w = null; }
                else (w = w ?? new StringBuilder()).Append(c);
            }
            if (w != null) r.Add(w.ToString());
            return r;
        }

        // The raw text after the first n words; "quoted" as a whole is unquoted, \n is a new line.
        static string Rest(string line, int n)
        {
            string s = line.TrimStart();
            for (int i = 0; i < n && s.Length > 0; i++)
            {
                int end = s[0] == '"' ? s.IndexOf('"', 1) + 1 : s.IndexOf(' ');
                s = end <= 0 || end >= s.Length ? "" : s.Substring(end).TrimStart(' ');
            }
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\n", "\n");
        }

        static bool Need(List<string> a, int n)
        {
            if (a.Count >= n) return true;
            Out.WriteLine("error: " + a[0] + " needs " + (n - 1) + " argument(s)");
            return false;
        }

        static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

        static void SetKey(KeyCode k, bool down)
        {
            Input.SetKey(k, down);
            Host.guiEvents.Add(new Event { type = down ? EventType.KeyDown : EventType.KeyUp, keyCode = k });
        }

        static bool Key(string s, out KeyCode k)
        {
            if (s.Length == 1 && char.IsDigit(s[0])) s = "Alpha" + s;
            if (Enum.TryParse(s, true, out k) && !char.IsDigit(s[0])) return true;
            Out.WriteLine("error: unknown key " + s);
            return false;
        }

        // ---- the scene's UI, as text ----
        static IEnumerable<GameObject> Roots() { return GameObject.all.Where(g => g != null && g.transform.parent == null).ToList(); }

        static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            for (int i = 0; i < g.transform.childCount; i++)
                foreach (GameObject d in Tree(g.transform.GetChild(i).gameObject)) yield return d;
        }

        static string PathOf(GameObject g)
        {
            string p = g.name;
            for (Transform t = g.transform.parent; t != null; t = t.parent) p = t.gameObject.name + "/" + p;
            return p;
        }

        static string Quote(string s) { return "\"" + (s ?? "").Replace("\n", "\\n") + "\""; }

        static string Label(GameObject g)
        {
            foreach (GameObject d in Tree(g))
            {
                Text t = d.GetComponent<Text>();
                if (t != null) return t.text;
                TMP_Text tt = d.GetComponent<TMP_Text>();
                if (tt != null) return tt.text;
            }
            return null;
        }

        // One line for each shown UI element of the object, or null.
        static string Describe(GameObject g)
        {
            string path = PathOf(g);
            string off(Selectable s) => s.IsInteractable() ? "" : " (disabled)";
            foreach (Component c in g.GetComponents<Component>())
            {
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    case Button bt: return path + " button" + (Label(g) != null ? " " + Quote(Label(g)) : "") + off(bt);
                    case Toggle tg: return path + " toggle " + (tg.isOn ? "on" : "off") + (Label(g) != null ? " " + Quote(Label(g)) : "") + off(tg);
                    case Slider sl: return path + " slider " + sl.value.ToString(CultureInfo.InvariantCulture) + " [" + sl.minValue.ToString(CultureInfo.InvariantCulture) + ".." + sl.maxValue.ToString(CultureInfo.InvariantCulture) + "]" + off(sl);
                    case Scrollbar sb: return path + " scrollbar " + sb.value.ToString(CultureInfo.InvariantCulture) + off(sb);
                    case InputFieldBase f:
                        return path + " input " + Quote(f.contentType == InputFieldBase.ContentType.Password ? new string('*', f.text.Length) : f.text)
                            + (f.readOnly ? " (read-only)" : "") + off(f);
                    case DropdownBase d:
                        return path + " dropdown " + d.value + " " + Quote(d.value < d.options.Count ? d.options[d.value].text : "")
                            + " [" + string.Join("|", d.options.Select(o => o.text)) + "]" + off(d);
                    case ISlidable _: return path + " slidable";
                }
            }
            // Texts, but not those inside the selectables above (labels, captions, field texts).
            if (g.transform.parent != null && g.transform.parent.GetComponentInParent<Selectable>() != null) return null;
            Text t = g.GetComponent<Text>();
            if (t != null && t.enabled) return path + " text " + Quote(t.text);
            TMP_Text tt = g.GetComponent<TMP_Text>();
            if (tt != null && tt.enabled) return path + " text " + Quote(tt.text);
            return null;
        }

        static void Show()
        {
            foreach (GameObject root in Roots())
                foreach (GameObject g in Tree(root))
                {
                    if (!g.activeInHierarchy) continue;
                    string s = Describe(g);
                    if (s != null) Out.WriteLine(s);
                }
            Host.ShowMore(Out);
        }

        // ---- finding an object by name or path: active ones first, those with the wanted component first ----
        static GameObject Find(string name, Func<GameObject, bool> wanted)
        {
            List<GameObject> all = Roots().SelectMany(Tree).ToList();
            Func<GameObject, bool> full = g => PathOf(g) == name, tail = g => PathOf(g).EndsWith("/" + name) || g.name == name;
            foreach (Func<GameObject, bool> match in new[] { full, tail })
                foreach (bool active in new[] { true, false })
                {
                    GameObject hit = all.FirstOrDefault(g => g.activeInHierarchy == active && match(g) && wanted(g))
                        ?? all.FirstOrDefault(g => g.activeInHierarchy == active && match(g));
                    if (hit != null) return hit;
                }
            Out.WriteLine("error: no object named " + name);
            return null;
        }

        static bool Has<T>(GameObject g) { return g.GetComponent<T>() != null; }

        // A pointer click as the EventSystem makes it: enter, down (which selects), up, click.
        static void Click(string name)
        {
            GameObject g = Find(name, x => Has<IPointerClickHandler>(x) || Has<IPointerDownHandler>(x));
            if (g == null) return;
            EventSystem es = EventSystem.current;
            PointerEventData data = new PointerEventData(es) { position = Input.mousePosition, pressPosition = Input.mousePosition, clickCount = 1 };
            if (es.pointerObject != g) { PointerExit(); es.pointerObject = data.pointerEnter = g; ExecuteEvents.ExecuteHierarchy(g, data, ExecuteEvents.pointerEnterHandler); }
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(g) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(g, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(g);
            if (data.pointerPress == null) { Out.WriteLine("error: nothing to click on " + PathOf(g)); return; }
            Selectable sel = data.pointerPress.GetComponent<Selectable>();
            if (sel != null && !sel.IsInteractable()) Out.WriteLine("error: " + PathOf(data.pointerPress) + " is disabled");
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(g))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        static void PointerExit()
        {
            EventSystem es = EventSystem.current;
            if (es.pointerObject != null) ExecuteEvents.ExecuteHierarchy(es.pointerObject, new PointerEventData(es) { position = Input.mousePosition }, ExecuteEvents.pointerExitHandler);
            es.pointerObject = null;
        }

        static void TypeInto(string name, string text)
        {
            GameObject g = Find(name, Has<InputFieldBase>);
            if (g == null) return;
            InputFieldBase f = g.GetComponent<InputFieldBase>();
            if (f == null) { Out.WriteLine("error: " + PathOf(g) + " is not an input field"); return; }
            if (f.readOnly || !f.IsInteractable() || !f.isActiveAndEnabled) { Out.WriteLine("error: " + PathOf(g) + " is not editable"); return; }
            f.Type(text);
        }

        static void Choose(string name, string which)
        {
            GameObject g = Find(name, Has<DropdownBase>);
            if (g == null) return;
            DropdownBase d = g.GetComponent<DropdownBase>();
            if (d == null) { Out.WriteLine("error: " + PathOf(g) + " is not a dropdown"); return; }
            if (!int.TryParse(which, out int i)) i = d.options.FindIndex(o => o.text == which);
            if (i < 0 || i >= d.options.Count) { Out.WriteLine("error: " + PathOf(g) + " has no option " + which); return; }
            if (!d.IsInteractable()) { Out.WriteLine("error: " + PathOf(g) + " is disabled"); return; }
            d.Choose(i);
        }

        static void Slide(string name, string value)
        {
            GameObject g = Find(name, x => Has<Slider>(x) || Has<Scrollbar>(x) || Has<ISlidable>(x));
            if (g == null) return;
            float v = Num(value);
            Slider s = g.GetComponent<Slider>();
            Scrollbar sb = g.GetComponent<Scrollbar>();
            ISlidable any = g.GetComponent<ISlidable>();
            if (s != null) s.value = v;
            else if (sb != null) sb.value = v;
            else if (any != null) any.Slide(v);
            else Out.WriteLine("error: " + PathOf(g) + " has nothing to slide");
        }
    }
}
