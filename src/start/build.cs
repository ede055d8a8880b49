/*
 * Creates UI GameObjects in code, each with a RectTransform, optionally parented and given the
 * requested component. Helpers for text, buttons, inputs, dropdowns, toggles, sliders and panels
 * add Text children as labels. fill then uses reflection to give a MonoBehaviour's unset
 * serializable fields the values Unity's deserialization would. It does this by creating empty
 * values, new children or by finding existing components, so it must run after every field is set
 * by hand.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// What a scene file would hold, made in code: UI objects, and the fields that Unity would fill from the scene.
public static class build
{
    public static GameObject canvas(string name)
    {
        // Passing RectTransform to the constructor gives the object one from the start instead of
        // a plain Transform.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Canvas>();
        return go;
    }

    public static GameObject ui(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        // With a null parent the object stays at the scene root; false keeps local values rather
        // than world position.
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T ui<T>(GameObject parent, string name) where T : Component
    {
        return ui(parent, name).AddComponent<T>();
    }

    public static Text text(GameObject parent, string name, string value)
    {
        Text t = ui<Text>(parent, name);
        t.text = value;
        return t;
    }

    public static Button button(GameObject parent, string name, UnityAction onclick, string label = null)
    {
        Button b = ui<Button>(parent, name);
        if (onclick != null)
            b.onClick.AddListener(onclick);
        // Without a label the button gets no Text child.
        if (label != null)
            text(b.gameObject, "Text", label);
        return b;
    }

    public static InputField input(GameObject parent, string name, string placeholder = null)
    {
        InputField f = ui<InputField>(parent, name);
        // The displayed text is a child named Text; a Placeholder child is added only when one is
        // given.
        f.textComponent = text(f.gameObject, "Text", "");
        if (placeholder != null)
            f.placeholder = text(f.gameObject, "Placeholder", placeholder);
        return f;
    }

    public static Dropdown dropdown(GameObject parent, string name, params string[] options)
    {
        Dropdown d = ui<Dropdown>(parent, name);
        foreach (string o in options)
            d.options.Add(new Dropdown.OptionData(o));
        // The caption shows the first option, or empty when there are none.
        d.captionText = text(d.gameObject, "Label", options.Length > 0 ? options[0] : "");
        return d;
    }

    public static Toggle toggle(GameObject parent, string name, bool on, string label = null)
    {
        Toggle t = ui<Toggle>(parent, name);
        t.isOn = on;
        if (label != null)
            text(t.gameObject, "Label", label);
        return t;
    }

    public static Slider slider(GameObject parent, string name, float min, float max, float value)
    {
        Slider s = ui<Slider>(parent, name);
        s.minValue = min;
        s.maxValue = max;
        // Set after the bounds because Slider clamps value to them: with max 100 set first, a
        // value of 50 stays 50 instead of being clamped to the default maximum of 1.
        s.value = value;
        return s;
    }

    // A colour's three sliders, named prefix + "r", "g", "b", from 0 to max, at 0
    public static void rgb(GameObject parent, string prefix, float max, out Slider r, out Slider g, out Slider b)
    {
        r = slider(parent, prefix + "r", 0, max, 0);
        g = slider(parent, prefix + "g", 0, max, 0);
        b = slider(parent, prefix + "b", 0, max, 0);
    }

    // A panel (hidden or not) holding a message and buttons wired to handlers
    public static GameObject panel(GameObject parent, string name, string message, bool active = false)
    {
        GameObject p = ui(parent, name);
        if (message != null)
            text(p, "message", message);
        // Hidden unless active is true.
        p.SetActive(active);
        return p;
    }

    // Fill what Unity would have deserialized and the scene did not set by hand: strings and arrays empty, lists new,
    // the project's own components from the scene, engine components and objects as children named after the field.
    public static void fill(MonoBehaviour mb)
    {
        foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            // Only public fields or ones marked SerializeField, the ones Unity serializes.
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                continue;
            object v = f.GetValue(mb);
            Type t = f.FieldType;
            // Unity objects are tested with their overloaded !=, so a destroyed object counts as
            // unset. Value-type fields box to non-null and are always skipped.
            if (v is UnityEngine.Object o ? o != null : v != null)
                continue;
            if (t == typeof(string))
                f.SetValue(mb, "");
            else if (t.IsArray && t.GetArrayRank() == 1)
                f.SetValue(mb, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(mb, Activator.CreateInstance(t));
            else if (t == typeof(GameObject))
                f.SetValue(mb, ui(mb.gameObject, f.Name));
            else if (t == typeof(Transform) || t == typeof(RectTransform))
                f.SetValue(mb, ui(mb.gameObject, f.Name).transform);
            else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
            {
                // Components from this project's assembly are looked up in the loaded scene first.
                // Others, or one not found, get a new child carrying the component.
                UnityEngine.Object found = t.Assembly == typeof(build).Assembly ? UnityEngine.Object.FindObjectOfType(t) : null;
                f.SetValue(mb, found != null ? found : ui(mb.gameObject, f.Name).AddComponent(t));
            }
            else if (t.IsClass && t.GetCustomAttribute<SerializableAttribute>() != null && t.GetConstructor(Type.EmptyTypes) != null)
                f.SetValue(mb, Activator.CreateInstance(t));
        }
    }
}
