// Stand-in for KreliStudio's UIRadialSlider (a round UI slider): its Value as data; setting it (the console's `slide`, a
// load) raises the change, as the real slider does when it is turned.
using UnityEngine;
using UnityEngine.Events;

namespace KreliStudio
{
    public class UIRadialSlider : MonoBehaviour, ISlidable
    {
        float value;
        public float Value { get => value; set { this.value = value; onValueChanged.Invoke(value); } }
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        public void Slide(float value) => Value = value;
    }
}
