// Stand-in for SixThreeZero.UI's UI_ColorPicker: a panel of plain UI components (a hex RRGGBB InputField, ok and cancel Buttons), written from this project's callers.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SixThreeZero.UI
{
    public class UI_ColorPicker : MonoBehaviour
    {
        public Color32 color;
        static UI_ColorPicker current;

        // Typing a colour in "hex" calls onChange; "ok" calls onChanged with it, "cancel" calls onCancel; both close the panel.
        public static void Display(Color32 color, bool showAlpha, bool showRecent, UnityAction<Color32> onChanged, UnityAction<Color32> onChange, UnityAction onCancel)
        {
            Hide();
            Canvas canvas = FindObjectOfType<Canvas>();
            if (canvas == null) canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            current = Make("UI_ColorPicker", canvas.transform).AddComponent<UI_ColorPicker>();
            current.color = color;
            UI_ColorPicker p = current;
            InputField hex = Make("hex", p.transform).AddComponent<InputField>();
            hex.text = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
            hex.onValueChanged.AddListener(s =>
            {
                uint v;
                s = s.Trim().TrimStart('#');
                if (s.Length != 6 || !uint.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out v)) return;
                p.color = new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, p.color.a);
                onChange?.Invoke(p.color);
            });
            Btn(p.transform, "ok", () => { Hide(); onChanged?.Invoke(p.color); });
            Btn(p.transform, "cancel", () => { Hide(); onCancel?.Invoke(); });
        }

        public static void Hide() { if (current != null) Destroy(current.gameObject); current = null; }

        static GameObject Make(string name, Transform parent)
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            g.transform.SetParent(parent, false);
            return g;
        }

        static void Btn(Transform parent, string name, UnityAction action)
        {
            GameObject g = Make(name, parent);
            Make("Text", g.transform).AddComponent<Text>().text = name;
            g.AddComponent<Button>().onClick.AddListener(action);
        }
    }
}
