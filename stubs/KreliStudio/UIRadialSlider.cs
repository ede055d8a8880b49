// Stand-in for KreliStudio's UIRadialSlider (a round UI slider): its Value as data; the console's `slide` sets it.
using UnityEngine;

namespace KreliStudio
{
    public class UIRadialSlider : MonoBehaviour, ISlidable
    {
        public float Value;
        public void Slide(float value) => Value = value;
    }
}
