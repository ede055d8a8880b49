/*
 * Tracks whether each of 41 keys is held, for other code to read. OnGUI watches key-down and
 * key-up events and sets the matching entry of keystat to 1 or 0.
 */
using UnityEngine;

public class keystats : MonoBehaviour
{

    /// <summary>
    /// keystat[i] belongs to keycodes[i]: index 0 is Space, 1 to 4 are the arrows, 5 to 30 are A to
    /// Z, and 31 to 40 are keypad 0 to 9.
    /// </summary>
    static public byte[] keystat = new byte[41];
    static public KeyCode[] keycodes = { KeyCode.Space, KeyCode.UpArrow, KeyCode.DownArrow,KeyCode.RightArrow, KeyCode.LeftArrow,
    KeyCode.A,KeyCode.B,KeyCode.C,KeyCode.D,KeyCode.E,KeyCode.F,KeyCode.G,KeyCode.H,KeyCode.I,KeyCode.J,KeyCode.K,KeyCode.L,
    KeyCode.M,KeyCode.N,KeyCode.O,KeyCode.P,KeyCode.Q,KeyCode.R,KeyCode.S,KeyCode.T,KeyCode.U,KeyCode.V,KeyCode.W,KeyCode.X,
    KeyCode.Y,KeyCode.Z,KeyCode.Keypad0,KeyCode.Keypad1,KeyCode.Keypad2,KeyCode.Keypad3,KeyCode.Keypad4,KeyCode.Keypad5,
    KeyCode.Keypad6,KeyCode.Keypad7,KeyCode.Keypad8,KeyCode.Keypad9};

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnGUI()
    {

        Event e = Event.current;
        // A key that is not in keycodes matches no entry and changes nothing.
        if (e.type == EventType.KeyDown)
        {
            for (int i = 0; i < keycodes.Length; i++ )
            {
                if (keycodes[i] == e.keyCode)
                {
                    keystat[i] = 1;
                }
            }

        }
        if (e.type == EventType.KeyUp)
        {
            for (int i = 0; i < keycodes.Length; i++)
            {
                if (keycodes[i] == e.keyCode)
                {
                    keystat[i] = 0;
                }

            }
        }
    }

}
