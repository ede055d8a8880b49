// Stand-in for XenStudio.UI's EasyMessageBox: a message panel of plain UI components (Text, Button, InputField) under a Canvas, written from this project's callers.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XenStudio.UI;

namespace XenStudio.UI
{
    public enum Buttons { Button1, Button2, Button3 }
    public enum InAnimationTypes { None, Popup }
    public enum OutAnimationTypes { None }
    public enum MessageLayout { Horizontal, Vertical }
    public enum MultipleCallBehaviours { ShowNewInstance }
    public enum DragTypes { None, TitleOnly }
}

// In the global namespace: several callers name it without `using XenStudio.UI;`.
public class EasyMessageBox : MonoBehaviour
{
    // Arguments by position as the callers pass them: message, icon, title, title icon, (bool), then three buttons (icon, label, action),
    // a close action, a result action (true for button 1), (bool), the two input fields' labels and their callback, then display options.
    public static EasyMessageBox Show(string message, Sprite icon = null, string title = null, Sprite titleIcon = null, bool modal = false,
        Sprite icon1 = null, string label1 = null, UnityAction action1 = null,
        Sprite icon2 = null, string label2 = null, UnityAction action2 = null,
        Sprite icon3 = null, string label3 = null, UnityAction action3 = null,
        UnityAction onClose = null, UnityAction<bool> onResult = null, bool flag = false,
        string input1 = null, string input2 = null, UnityAction<string, string> onInput = null,
        Buttons defaultButton = Buttons.Button1, InAnimationTypes inAnimation = InAnimationTypes.Popup, object inSound = null, object inCurve = null,
        OutAnimationTypes outAnimation = OutAnimationTypes.None, object outSound = null, MessageLayout layout = MessageLayout.Horizontal,
        MultipleCallBehaviours multiple = MultipleCallBehaviours.ShowNewInstance, DragTypes drag = DragTypes.TitleOnly, int order = 0)
    {
        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas == null) canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        EasyMessageBox box = Make("EasyMessageBox", canvas.transform).AddComponent<EasyMessageBox>();
        Transform t = box.transform;
        if (!string.IsNullOrEmpty(title)) Label("title", t, title);
        Label("message", t, message);
        InputField f1 = input1 != null ? Field(t, "input1", input1) : null, f2 = input2 != null ? Field(t, "input2", input2) : null;
        if (label1 == null && label2 == null && label3 == null) label1 = "OK";
        if (label1 != null) box.Add(label1, action1, true, onClose, onResult, () => onInput?.Invoke(f1 != null ? f1.text : "", f2 != null ? f2.text : ""));
        if (label2 != null) box.Add(label2, action2, false, onClose, onResult, null);
        if (label3 != null) box.Add(label3, action3, false, onClose, onResult, null);
        return box;
    }

    // The form where the result action takes no argument (talsaromainmenu passes `() => { }` there).
    public static EasyMessageBox Show(string message, Sprite icon, string title, Sprite titleIcon, bool modal,
        Sprite icon1, string label1, UnityAction action1, Sprite icon2, string label2, UnityAction action2,
        Sprite icon3, string label3, UnityAction action3, UnityAction onClose, UnityAction onResult, bool flag,
        string input1, string input2, UnityAction<string, string> onInput)
    {
        return Show(message, icon, title, titleIcon, modal, icon1, label1, action1, icon2, label2, action2, icon3, label3, action3, onClose,
            onResult == null ? (UnityAction<bool>)null : b => onResult(), flag, input1, input2, onInput);
    }

    // mainscript.cs's ondeleteall passes one more argument before the flag (31 in all).
    public static EasyMessageBox Show(string message, Sprite icon, string title, Sprite titleIcon, bool modal,
        Sprite icon1, string label1, UnityAction action1, Sprite icon2, string label2, UnityAction action2,
        Sprite icon3, string label3, UnityAction action3, UnityAction onClose, UnityAction<bool> onResult, object extra, bool flag,
        string input1, string input2, UnityAction<string, string> onInput, Buttons defaultButton, InAnimationTypes inAnimation, object inSound, object inCurve,
        OutAnimationTypes outAnimation, object outSound, MessageLayout layout, MultipleCallBehaviours multiple, DragTypes drag, int order)
    {
        return Show(message, icon, title, titleIcon, modal, icon1, label1, action1, icon2, label2, action2, icon3, label3, action3, onClose, onResult, flag, input1, input2, onInput);
    }

    void Add(string label, UnityAction action, bool ok, UnityAction onClose, UnityAction<bool> onResult, UnityAction then)
    {
        GameObject g = Make(label, transform);
        Label("Text", g.transform, label);
        g.AddComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(gameObject);
            action?.Invoke();
            then?.Invoke();
            onResult?.Invoke(ok);
            onClose?.Invoke();
        });
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        return g;
    }

    static void Label(string name, Transform parent, string text) { Make(name, parent).AddComponent<Text>().text = text; }

    static InputField Field(Transform parent, string name, string label)
    {
        Label(name + "label", parent, label);
        return Make(name, parent).AddComponent<InputField>();
    }
}
