// Stand-in for VLB's VolumetricLightBeam (Volumetric Light Beam asset): the beam's colour as data, nothing drawn.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeam : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
