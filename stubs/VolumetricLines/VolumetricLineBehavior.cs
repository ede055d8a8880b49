// Stand-in for VolumetricLines' VolumetricLineBehavior (Volumetric Lines asset): the line's colour as data, nothing drawn.
using UnityEngine;

namespace VolumetricLines
{
    public class VolumetricLineBehavior : MonoBehaviour
    {
        public Color LineColor = Color.white;
    }
}
