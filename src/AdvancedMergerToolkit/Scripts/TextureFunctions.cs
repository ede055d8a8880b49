/*
 * Rescales a set of UV rectangles to fill the unit square, leaving a pixel margin, and snaps their
 * edges outward to the pixel grid; SaveMergedTexture returns the texture it is given.
 */
using UnityEngine;


namespace AdvancedMergerToolkit
{
    //*
    //TextureFunctions
    //*/
    public static class TextureFunctions
    {
        //*
        //Texture Functions
        //*/ 
        public static void MaximizeUvSpace(Rect[] rects, float pixelLength, float edgePadding)
        {
            if (rects.Length == 0) return;

            //get extents
            float minX = rects[0].xMin;
            float minY = rects[0].yMin;
            float maxX = rects[0].xMax;
            float maxY = rects[0].yMax;

            for (int i = 1; i < rects.Length; i++)
            {
                Rect uv = rects[i];

                if (uv.xMin < minX) minX = uv.xMin;
                if (uv.yMin < minY) minY = uv.yMin;
                if (uv.xMax > maxX) maxX = uv.xMax;
                if (uv.yMax > maxY) maxY = uv.yMax;
            }

            // Both axes share one offset and one scale, taken from the smaller minimum and the
            // larger maximum, so aspect ratios are kept. With no padding and rects spanning 0.2 to
            // 0.6, xAdd is -0.2 and normalizer is 2.5, mapping 0.2 to 0 and 0.6 to 1.
            float min = minX < minY ? minX : minY;
            float max = maxX > maxY ? maxX : maxY;

            //apply global padding
            float globalEdgePadding = edgePadding / pixelLength;

            float xAdd = -(min - globalEdgePadding);
            float normalizer = (1f - globalEdgePadding * 2f) / (max - min);
            
            for (int i = 0; i < rects.Length; i++)
            {
                Rect uv = rects[i];

                // Minima are floored and maxima ceiled in pixel units, so each rect only grows to
                // whole pixels.
                uv.xMin = Mathf.FloorToInt((uv.xMin + xAdd) * normalizer * pixelLength) / pixelLength;
                uv.yMin = Mathf.FloorToInt((uv.yMin + xAdd) * normalizer * pixelLength) / pixelLength;
                uv.xMax = Mathf.CeilToInt((uv.xMax + xAdd) * normalizer * pixelLength) / pixelLength;
                uv.yMax = Mathf.CeilToInt((uv.yMax + xAdd) * normalizer * pixelLength) / pixelLength;


                rects[i] = uv;
            }
        }

        public static Texture2D SaveMergedTexture(this Texture2D texture, string pathToSave, bool isNormalMap)
        {
            return texture;
        }
    }
}
