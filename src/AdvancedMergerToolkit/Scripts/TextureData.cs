/*
 * Describes what one material texture slot contributes to an atlas: either a Texture2D or a flat
 * colour, plus a colour multiplier, a normal-map lerp amount, a UV offset and scale, and optional
 * out-of-bounds UV extents. The setters only store values and raise flags, and
 * ApplyPropertyToColor feeds them from a material property. The _GL methods turn a normalised
 * atlas rect into pixels, push the stored values into the given material and draw with
 * Graphics.DrawTexture. GetOffsetAndScale folds the out-of-bounds extents into the offset and
 * scale.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class TextureData
    {
        public Texture2D texture;
        public int width, height;
        /// <summary>
        /// Pixel size, taken from the texture or from the single-colour size.
        /// </summary>
        public Vector2 size;

        //OffsetAndScale UVTransform from shader
        public Vector2 offset;
        /// <summary>
        /// Stays (0, 0) until SetOffsetAndPadding runs; GetOffsetAndScale passes it on as is.
        /// </summary>
        public Vector2 scale;

        //Data passed to fit into UVs out of bounds that represents tilling > 1
        public Vector2 outOfBoundsUvsMin;
        public Vector2 outOfBoundsUvsMax;

        /// <summary>
        /// Set only by SetAsTextureData; a single-colour entry leaves it false.
        /// </summary>
        public bool hasData = false;
        public bool isSubstanceTexture = false;

        public bool isSingleColor = false;
        public bool multiplyColor = false;
        /// <summary>
        /// Starts white, so the multiplier setters begin from a neutral value.
        /// </summary>
        public Color color = new Color(1, 1, 1, 1);

        public bool lerpNormalMap = false;
        public float lerpNormalMapValue = 1;

        public bool usePixelsData = false;
        public float scaleTextureInAtlas = 1;
        public bool hasOffsetOrScale = false;
        /// <summary>
        /// No setter here raises this flag; SetOutOfBoundsExtents only stores the extents, and
        /// GetOffsetAndScale uses them only when this is true.
        /// </summary>
        public bool hasOutOfBoundsUvs = false;

        public TextureData()
        {

        }

        /// <summary>
        /// A colour property replaces the stored colour, a float property overwrites the selected
        /// channels, and a normal-map property replaces the lerp amount; other property types
        /// change nothing.
        /// </summary>
        public void ApplyPropertyToColor(Material mat, MergerMaterialTextureProperty textureProperty)
        {
            switch (textureProperty.propertyType)
            {
                case ETexturePropertyType.MultiplyByColor:
                    Color color = MaterialFunctions.GetColor(mat, textureProperty.propertyName);
                    SetColor(color);
                    break;
                case ETexturePropertyType.MultiplyByFloat:
                    float fValue = MaterialFunctions.GetFloat(mat, textureProperty.propertyName);
                    SetFloat(fValue, textureProperty.propertyColorParameter);
                    break;
                case ETexturePropertyType.LerpToNormalMapDefault: //Stop copying pixels from the texture, just use the normal map color.
                    float nValue = MaterialFunctions.GetFloat(mat, textureProperty.propertyName);
                    SetNormalMapLerpFloat(nValue);
                    break;
            }
        }

        #region Setters
        /// <summary>
        /// texture must be non-null, since its width and height are read.
        /// </summary>
        public void SetAsTextureData(Texture2D texture)
        {
            hasData = true;

            this.texture = texture;

            usePixelsData = true;

            width = texture.width;
            height = texture.height;
            size = new Vector2(width, height);
        }

        /// <summary>
        /// Leaves texture null and hasData false; size is used as both width and height.
        /// </summary>
        public void SetAsSingleColor(Color color, int size)
        {
            isSingleColor = true;

            width = size;
            height = size;
            this.size = new Vector2(width, height);
            this.color = color;
        }

        /// <summary>
        /// The second value is stored as scale.
        /// </summary>
        public void SetOffsetAndPadding(Vector2 offset, Vector2 scale)
        {
            hasOffsetOrScale = true;

            this.offset = offset;
            this.scale = scale;
        }

        public void SetColor(Color color)
        {
            multiplyColor = true;
            this.color = color;
        }

        /// <summary>
        /// Multiplies per channel, so calls accumulate: white times (0.5, 0.5, 1, 1) and then (0.5,
        /// 1, 1, 1) gives (0.25, 0.5, 1, 1).
        /// </summary>
        public void SetColorMultiplier(Color color)
        {
            multiplyColor = true;
            this.color.a *= color.a;
            this.color.r *= color.r;
            this.color.g *= color.g;
            this.color.b *= color.b;
        }

        /// <summary>
        /// Replaces the colour with a grey of the given value, with alpha forced to 1.
        /// </summary>
        public void SetFloat(float value)
        {
            multiplyColor = true;
            color = new Color(value, value, value, 1);
        }

        /// <summary>
        /// Treats the parameter as bit flags, so r|g overwrites red and green and keeps blue and
        /// alpha.
        /// </summary>
        public void SetFloat(float value, ETexturePropertyColorParameter colorParameter)
        {
            multiplyColor = true;
            if ((colorParameter & ETexturePropertyColorParameter.r) == ETexturePropertyColorParameter.r)
            {
                color.r = value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.g) == ETexturePropertyColorParameter.g)
            {
                color.g = value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.b) == ETexturePropertyColorParameter.b)
            {
                color.b = value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.a) == ETexturePropertyColorParameter.a)
            {
                color.a = value;
            }
        }

        /// <summary>
        /// Unlike SetFloat, this keeps the existing colour and also scales alpha.
        /// </summary>
        public void SetFloatMultiplier(float value)
        {
            multiplyColor = true;
            color.a *= value;
            color.r *= value;
            color.g *= value;
            color.b *= value;
        }

        public void SetFloatMultiplier(float value, ETexturePropertyColorParameter colorParameter)
        {
            multiplyColor = true;
            if ((colorParameter & ETexturePropertyColorParameter.r) == ETexturePropertyColorParameter.r)
            {
                color.r *= value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.g) == ETexturePropertyColorParameter.g)
            {
                color.g *= value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.b) == ETexturePropertyColorParameter.b)
            {
                color.b *= value;
            }
            if ((colorParameter & ETexturePropertyColorParameter.a) == ETexturePropertyColorParameter.a)
            {
                color.a *= value;
            }
        }

        public void SetNormalMapLerpFloat(float value)
        {
            lerpNormalMap = true;
            lerpNormalMapValue = value;
        }

        /// <summary>
        /// Multiplies the current amount, which starts at 1.
        /// </summary>
        public void MultiplyNormalMapLerpFloat(float value)
        {
            lerpNormalMap = true;
            lerpNormalMapValue *= value;
        }

        public void SetOutOfBoundsExtents(Vector2 min, Vector2 max)
        {
            outOfBoundsUvsMin = min;
            outOfBoundsUvsMax = max;
        }
        #endregion

        #region GL
        /// <summary>
        /// Just copy 1 color as big as "singleColor.width" to the destination.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="targetRect"></param>
        /// <param name="graphicsShader"></param>
        public void CopySingleColorToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D tempTextureWhite)
        {
            CopySingleColorToRect_GL(target, targetRect, graphicsShader, tempTextureWhite, color);
        }

        public void CopySingleColorToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D tempTextureWhite, Color targetColor)
        {
            // target supplies only the pixel size; Graphics.DrawTexture draws into the active
            // render target, so the caller must make target active first. y is mirrored: a
            // 1024-pixel square target with rect (0.25, 0.5, 0.25, 0.25) gives pixels (256, 256,
            // 256, 256).
            Rect rect = new Rect(
                targetRect.xMin * target.width,
                (1 - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width,
                targetRect.height * target.height);

            graphicsShader.SetColor("_ColorToUse", targetColor);

            // _OffsetAndScale is not set here, so the material keeps its last value.
            Graphics.DrawTexture(rect, tempTextureWhite, graphicsShader);
        }

        /// <summary>
        /// Draw "texture" to the destination RenderTexture and also multiply by "color" and fits into the OffsetAndScale.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="targetRect"></param>
        /// <param name="graphicsShader"></param>
        public void CopyTextureToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader)
        {
            CopyTextureToRect_GL(target, targetRect, graphicsShader, texture);
        }

        public void CopyTextureToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D targetTexture)
        {
            Rect rect = new Rect(
                targetRect.xMin * target.width,
                (1 - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width,
                targetRect.height * target.height);

            // The colour is sent whether or not multiplyColor is set.
            graphicsShader.SetColor("_ColorToUse", color);
            graphicsShader.SetVector("_OffsetAndScale", GetOffsetAndScale());

            Graphics.DrawTexture(rect, targetTexture, graphicsShader);
        }

        /// <summary>
        /// Draw the normal map texture to the target, it also fits the offsetAndScale (useful for atlas).
        /// </summary>
        /// <param name="target"></param>
        /// <param name="targetRect"></param>
        /// <param name="graphicsShader"></param>
        public void CopyTextureNormalToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader)
        {
            // This overload takes the texture before the material, unlike CopyTextureToRect_GL.
            CopyTextureNormalToRect_GL(target, targetRect, texture, graphicsShader);
        }

        public void CopyTextureNormalToRect_GL(RenderTexture target, Rect targetRect, Texture2D targetTexture, Material graphicsShader)
        {
            Rect rect = new Rect(
                targetRect.xMin * target.width,
                (1 - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width,
                targetRect.height * target.height);

            // _ColorToUse is not set here.
            graphicsShader.SetFloat("_LerpToDefaultNormalMap", lerpNormalMapValue);
            graphicsShader.SetVector("_OffsetAndScale", GetOffsetAndScale());

            Graphics.DrawTexture(rect, targetTexture, graphicsShader);
        }

        /// <summary>
        /// Return the Vector4 completely setup to be used as OffsetAndScale.
        /// </summary>
        /// <returns></returns>
        Vector4 GetOffsetAndScale()
        {
            // With out-of-bounds UVs, adds the minimum corner to the offset and multiplies the
            // scale by the larger extent, the same values MeshData.ApplyScaledUVs divides out.
            // Offset (0, 0), scale (1, 1), min (-1, 0) and max (2, 1) give (-1, 0, 3, 3).
            Vector4 offsetAndScale = new Vector4(offset.x, offset.y, scale.x, scale.y);
            if (hasOutOfBoundsUvs)
            {
                offsetAndScale.x += outOfBoundsUvsMin.x;
                offsetAndScale.y += outOfBoundsUvsMin.y;
                Vector2 maxBounds = outOfBoundsUvsMax - outOfBoundsUvsMin;
                float innerScale = maxBounds.x > maxBounds.y ? maxBounds.x : maxBounds.y;
                offsetAndScale.z *= innerScale;
                offsetAndScale.w *= innerScale;
            }
            return offsetAndScale;
        }
        #endregion
    }
}
