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
                            // Input.mousePosition is set directly here, while in Unity it is
                            // read-only and follows the real pointer. No pointer enter follows the
                            // move, so the next press names its target itself.
                            Input.mousePosition = new Vector3(Num(a[1]), Num(a[2]), 0);
                            PointerExit();
                        }
                        break;
                    // A bare press only sets the button state for the 3D view: unlike Unity's
                    // input module, it sends no pointer events to whatever UI lies under the
                    // mouse.
                    case "press": if (a.Count > 1) Press(a[1]); else Input.SetMouseButton(0, true); break;
                    case "release": Release(); break;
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
            // Unity's Input has no way to set a key. Here the key state is set by hand, and the
            // matching KeyDown or KeyUp Event is queued beside it, so both Input.GetKey* and OnGUI
            // code can see the key.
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

        static IEnumerable<GameObject> Children(GameObject g)
        {
            for (int i = 0; i < g.transform.childCount; i++) yield return g.transform.GetChild(i).gameObject;
        }

        // A name that siblings share gets #2, #3... from its second one on, so that a path names one object alone
        static string Step(GameObject g, IEnumerable<GameObject> siblings)
        {
            int n = siblings.TakeWhile(x => x != g).Count(x => x.name == g.name) + 1;
            return g.name + (n > 1 ? "#" + n : "");
        }

        static string PathOf(GameObject g)
        {
            string p = null;
            for (Transform t = g.transform; t != null; t = t.parent)
                p = Step(t.gameObject, t.parent != null ? Children(t.parent.gameObject) : Roots()) + (p == null ? "" : "/" + p);
            return p;
        }

        // Every object of the scene with its path, in the order of the tree
        static List<KeyValuePair<GameObject, string>> Paths()
        {
            List<KeyValuePair<GameObject, string>> r = new List<KeyValuePair<GameObject, string>>();
            void add(List<GameObject> level, string parent)
            {
                foreach (GameObject g in level)
                {
                    string p = parent + Step(g, level);
                    r.Add(new KeyValuePair<GameObject, string>(g, p));
                    add(Children(g).ToList(), p + "/");
                }
            }
            add(Roots().ToList(), "");
            return r;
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

        // One line for each shown UI element of the object, or null (a control whose component is disabled is still drawn).
        static string Describe(GameObject g, string path)
        {
            string off(Selectable s) => s.enabled && s.IsInteractable() ? "" : " (disabled)";
            foreach (Component c in g.GetComponents<Component>())
            {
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
                    case ISlidable sa: return path + " slidable" + (sa is Behaviour b && !b.enabled ? " (disabled)" : "");
                }
            }
            // Texts, but not those inside the selectables above (labels, captions, field texts).
            if (g.transform.parent != null && g.transform.parent.GetComponentInParent<Selectable>() != null) return null;
            Text t = g.GetComponent<Text>();
            if (t != null && t.enabled) return path + " text " + Quote(t.text);
            TMP_Text tt = g.GetComponent<TMP_Text>();
            if (tt != null && tt.enabled) return path + " text " + Quote(tt.text);
            Image im = g.GetComponent<Image>();
            if (im != null && im.enabled && im.colorset) return path + " image " + im.color;
            return null;
        }

        static void Show()
        {
            List<KeyValuePair<GameObject, string>> all = Paths().Where(p => p.Key.activeInHierarchy).ToList();
            foreach (KeyValuePair<GameObject, string> p in all)
            {
                string s = Describe(p.Key, p.Value);
                if (s != null) Out.WriteLine(s);
            }
            // the 3D view: each visible object that a click reaches, with the mouse position that reaches it
            Camera cam = Camera.main;
            if (cam != null)
                foreach (KeyValuePair<GameObject, string> p in all)
                {
                    Collider c = p.Key.GetComponents<Collider>().FirstOrDefault(x => x.enabled);
                    Renderer r = c == null ? null : p.Key.GetComponentInChildren<Renderer>();
                    Vector3? at = r == null || !r.enabled ? null : Reach(cam, c);
                    if (at != null) Out.WriteLine(p.Value + " 3d at " + (int)at.Value.x + " " + (int)at.Value.y);
                }
            Host.ShowMore(Out);
        }

        // A mouse position whose ray hits the collider first: its centre's, else one of a grid over its box on the screen
        static Vector3? Reach(Camera cam, Collider c)
        {
            Bounds b = c.bounds;
            List<Vector3> corners = Enumerable.Range(0, 8).Select(i => cam.WorldToScreenPoint(new Vector3((i & 1) != 0 ? b.max.x : b.min.x,
                (i & 2) != 0 ? b.max.y : b.min.y, (i & 4) != 0 ? b.max.z : b.min.z))).Where(v => v.z > 0).ToList();
            if (corners.Count == 0) return null;
            float x0 = Mathf.Max(0, corners.Min(v => v.x)), x1 = Mathf.Min(cam.pixelWidth - 1, corners.Max(v => v.x));
            float y0 = Mathf.Max(0, corners.Min(v => v.y)), y1 = Mathf.Min(cam.pixelHeight - 1, corners.Max(v => v.y));
            IEnumerable<Vector3> tries = new[] { cam.WorldToScreenPoint(b.center) }
                .Concat(Enumerable.Range(0, 25).Select(i => new Vector3(x0 + (x1 - x0) * (i % 5 + 0.5f) / 5, y0 + (y1 - y0) * (i / 5 + 0.5f) / 5, 1)));
            foreach (Vector3 t in tries)
            {
                Vector3 m = new Vector3(Mathf.Round(t.x), Mathf.Round(t.y), 0);
                if (t.z <= 0 || m.x < 0 || m.y < 0 || m.x >= cam.pixelWidth || m.y >= cam.pixelHeight) continue;
                Ray ray = cam.ScreenPointToRay(m);
                if (Physics.Raycast(ray.origin, ray.direction, out RaycastHit h, 1000f, ~0) && h.collider == c) return m;
            }
            return null;
        }

        // ---- finding an object by name or path: active ones first, those with the wanted component first ----
        static GameObject Find(string name, Func<GameObject, bool> wanted)
        {
            List<KeyValuePair<GameObject, string>> all = Paths();
            Func<KeyValuePair<GameObject, string>, bool> full = p => p.Value == name, tail = p => p.Value.EndsWith("/" + name) || p.Key.name == name;
            foreach (Func<KeyValuePair<GameObject, string>, bool> match in new[] { full, tail })
                foreach (bool active in new[] { true, false })
                {
                    GameObject hit = all.FirstOrDefault(p => p.Key.activeInHierarchy == active && match(p) && wanted(p.Key)).Key
                        ?? all.FirstOrDefault(p => p.Key.activeInHierarchy == active && match(p)).Key;
                    if (hit != null) return hit;
                }
            Out.WriteLine("error: no object named " + name);
            return null;
        }

        static bool Has<T>(GameObject g) { return g.GetComponent<T>() != null; }

        // A control that the user can't operate (its component disabled, or not interactable): a short message, and true
        static bool Refused(GameObject g)
        {
            Selectable s = g.GetComponent<Selectable>();
            Behaviour b = s ?? g.GetComponent<ISlidable>() as Behaviour;
            if (b == null || b.enabled && (s == null || s.IsInteractable())) return false;
            Out.WriteLine("error: " + PathOf(g) + " is disabled");
            return true;
        }

        // The mouse pressed over a UI object, as the EventSystem handles it: enter, down (which selects). The pointer stays
        // over the UI (IsPointerOverGameObject) until the mouse moves, so the press doesn't reach the 3D view.
        static PointerEventData pressed;
        static bool Press(string name)
        {
            GameObject g = Find(name, x => Has<IPointerClickHandler>(x) || Has<IPointerDownHandler>(x));
            if (g == null || Refused(g)) return false;
            EventSystem es = EventSystem.current;
            // clickCount stays at 1, unlike Unity's input module, which raises it for presses in
            // quick succession, so a double click can't be made this way.
            PointerEventData data = new PointerEventData(es) { position = Input.mousePosition, pressPosition = Input.mousePosition, clickCount = 1, pointerEnter = g };
            // The target comes from the name given, not from a raycast at the mouse position as in
            // Unity's EventSystem, so the press reaches the object even where something else
            // covers it on screen.
            if (es.pointerObject != g) { PointerExit(); es.pointerObject = g; ExecuteEvents.ExecuteHierarchy(g, data, ExecuteEvents.pointerEnterHandler); }
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(g) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, data);
            // No drag events follow, unlike Unity's input module, which sends
            // initializePotentialDrag on the press and begin-drag and drag events while the mouse
            // moves.
            data.pointerPress = ExecuteEvents.ExecuteHierarchy(g, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(g);
            if (data.pointerPress == null) { Out.WriteLine("error: nothing to click on " + PathOf(g)); return false; }
            // Unity's Input has no setter for the mouse buttons either; here the button is held
            // down by hand until Release clears it.
            Input.SetMouseButton(0, true);
            pressed = data;
            return true;
        }

        // The mouse released: up on what was pressed, and a click if the pointer is still over it
        static void Release()
        {
            Input.SetMouseButton(0, false);
            PointerEventData data = pressed;
            pressed = null;
            if (data == null) return;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (EventSystem.current.pointerObject == data.pointerEnter && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(data.pointerEnter))
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        // A click: pressed for a frame, then released
        static void Click(string name)
        {
            if (!Press(name)) return;
            Host.RunFrames(1);
            Release();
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
            if (Refused(g)) return;
            if (f.readOnly || !f.isActiveAndEnabled) { Out.WriteLine("error: " + PathOf(g) + " is not editable"); return; }
            f.Type(text);
        }

        static void Choose(string name, string which)
        {
            GameObject g = Find(name, Has<DropdownBase>);
            if (g == null) return;
            DropdownBase d = g.GetComponent<DropdownBase>();
            if (d == null) { Out.WriteLine("error: " + PathOf(g) + " is not a dropdown"); return; }
            if (Refused(g)) return;
            if (!int.TryParse(which, out int i)) i = d.options.FindIndex(o => o.text == which);
            if (i < 0 || i >= d.options.Count) { Out.WriteLine("error: " + PathOf(g) + " has no option " + which); return; }
            d.Choose(i);
        }

        static void Slide(string name, string value)
        {
            GameObject g = Find(name, x => Has<Slider>(x) || Has<Scrollbar>(x) || Has<ISlidable>(x));
            if (g == null || Refused(g)) return;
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
