// Stand-in for KreliStudio's UIRadialSlider (a round UI slider): its Value as data; the console's `slide` sets it and raises
// the change, as the real slider does when the user turns it.
using UnityEngine;
using UnityEngine.Events;

namespace KreliStudio
{
    public class UIRadialSlider : MonoBehaviour, ISlidable
    {
        public float Value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public void Slide(float value) { Value = value; onValueChanged.Invoke(value); }
    }
}
