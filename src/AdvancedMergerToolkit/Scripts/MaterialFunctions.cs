/*
 * Reads material values through the first name in a candidate list that the material has, falling
 * back to a default, and sets up a Standard shader material for one of four blend modes.
 * GetTexture, GetColor and GetFloat all go through GetTextureProperty for the lookup, so the list
 * order decides which property is used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


namespace AdvancedMergerToolkit
{
    //*
    //MaterialFunctions
    //*/
    public static class MaterialFunctions
    {
        //first property of the list that the material has, null if none
        public static string GetTextureProperty(Material material, List<string> properties)
        {
            // A null list counts as no match, so the getters return their defaults.
            if (properties == null) return null;

            foreach (string property in properties)
            {
                // First match wins: with ["_BaseMap", "_MainTex"] and a material having both,
                // "_BaseMap" is returned.
                if (material.HasProperty(property)) return property;
            }
            return null;
        }

        public static Texture GetTexture(Material material, List<string> properties, out string propertyFound)
        {
            propertyFound = GetTextureProperty(material, properties);
            return propertyFound != null ? material.GetTexture(propertyFound) : null;
        }

        public static Color GetColor(Material material, List<string> properties)
        {
            string property = GetTextureProperty(material, properties);
            return property != null ? material.GetColor(property) : Color.white;
        }

        public static float GetFloat(Material material, List<string> properties)
        {
            string property = GetTextureProperty(material, properties);
            return property != null ? material.GetFloat(property) : 1f;
        }

        //Standard shader blend setup: blend factors, depth write, keywords and render queue
        public static void SetupStandardMaterialWithBlendMode(Material material, MaterialBlendMode blendMode)
        {
            bool transparent = blendMode == MaterialBlendMode.Fade || blendMode == MaterialBlendMode.Transparent;

            // _Mode receives the enum's ordinal: Opaque 0, Cutout 1, Fade 2, Transparent 3.
            material.SetFloat("_Mode", (float)blendMode);
            material.SetOverrideTag("RenderType", blendMode == MaterialBlendMode.Opaque ? "" : blendMode == MaterialBlendMode.Cutout ? "TransparentCutout" : "Transparent");
            // Only Fade scales the source by its alpha; Transparent keeps One, matching the
            // premultiplied keyword set below.
            material.SetInt("_SrcBlend", (int)(blendMode == MaterialBlendMode.Fade ? BlendMode.SrcAlpha : BlendMode.One));
            material.SetInt("_DstBlend", (int)(transparent ? BlendMode.OneMinusSrcAlpha : BlendMode.Zero));
            material.SetInt("_ZWrite", transparent ? 0 : 1);

            SetKeyword(material, "_ALPHATEST_ON", blendMode == MaterialBlendMode.Cutout);
            SetKeyword(material, "_ALPHABLEND_ON", blendMode == MaterialBlendMode.Fade);
            SetKeyword(material, "_ALPHAPREMULTIPLY_ON", blendMode == MaterialBlendMode.Transparent);

            // Queue: Transparent for Fade and Transparent, AlphaTest for Cutout, Geometry for
            // Opaque.
            material.renderQueue = (int)(transparent ? RenderQueue.Transparent : blendMode == MaterialBlendMode.Cutout ? RenderQueue.AlphaTest : RenderQueue.Geometry);
        }

        static void SetKeyword(Material material, string keyword, bool enabled)
        {
            // Disabling as well clears keywords left by a previous mode.
            if (enabled) material.EnableKeyword(keyword);
            else material.DisableKeyword(keyword);
        }
    }
}
