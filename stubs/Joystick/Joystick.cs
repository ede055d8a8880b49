// Stand-in for the Joystick Pack's Joystick (an on-screen stick; this project's version has settable axes): Horizontal and
// Vertical in -1..1. The console's `slide` moves the axis that axisOptions names (Vertical for a two-axis stick); a child
// carrying JoystickAxis lets `slide STICK/CHILD VALUE` move one given axis of a two-axis stick.
using UnityEngine;

public enum AxisOptions { Both, Horizontal, Vertical }

public class Joystick : MonoBehaviour, ISlidable
{
    public AxisOptions axisOptions = AxisOptions.Both;
    float horizontal, vertical;
    public float Horizontal { get => horizontal; set => horizontal = Mathf.Clamp(value, -1f, 1f); }
    public float Vertical { get => vertical; set => vertical = Mathf.Clamp(value, -1f, 1f); }
    public Vector2 Direction => new Vector2(horizontal, vertical);
    public void Slide(float value)
    {
        if (axisOptions == AxisOptions.Horizontal) Horizontal = value; else Vertical = value;
    }
}

public class JoystickAxis : MonoBehaviour, ISlidable
{
    public Joystick stick;
    public bool horizontal;
    public void Slide(float value) { if (horizontal) stick.Horizontal = value; else stick.Vertical = value; }
}
