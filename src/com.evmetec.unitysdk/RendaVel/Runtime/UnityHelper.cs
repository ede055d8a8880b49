/*
 * Converts between the RendaVel.Runtime.Drawing value types (colors, matrices, rectangles, points,
 * sizes, vectors, bitmaps, pixel formats) and their UnityEngine counterparts. Most methods copy
 * fields one by one, and the conversions from float to int or byte truncate. Pixel data moves
 * through SetTextureData (bitmap into texture) and GetTextureData (texture into bitmap). Both lock
 * the bitmap, use a raw-byte fast path when the formats match and the sizes agree, and otherwise
 * copy pixel by pixel. By default they reverse the row order, and flip keeps it. ToTexture2D and
 * ToBitmap create the target with a format from ToTextureFormat or ToPixelFormat and then call
 * those two methods.
 */
using System;
using System.IO;
using RendaVel.Runtime.Drawing;
using UnityEngine;
using Color = UnityEngine.Color;

namespace RendaVel.Runtime
{
    /// <summary>
    /// Stateless helpers: no fields, so every method depends only on its arguments, and the texture
    /// methods also depend on the Unity objects they are passed.
    /// </summary>
    internal static class UnityHelper
    {


        /// <summary>
        /// Copies the four float channels straight across, with no rescaling, so the ColorF values
        /// are assumed to already be in Unity's 0..1 range.
        /// </summary>
        public static Color ToColor(ColorF color)
        {
            return new Color(color.R, color.G, color.B, color.A);
        }
        /// <summary>
        /// Passes alpha first, followed by r, g and b, to the ColorF constructor; the values are
        /// not rescaled.
        /// </summary>
        public static ColorF ToColorF(UnityEngine.Color color)
        {
            return new ColorF(color.a, color.r, color.g, color.b);
        }

        /// <summary>
        /// Scales each 0..255 byte channel into 0..1, so 255 becomes 1f and 128 becomes about
        /// 0.502f.
        /// </summary>
        public static Color ToColor(RendaVel.Runtime.Drawing.Color color)
        {
            return new Color(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }

        /// <summary>
        /// Multiplies each channel by 255 and casts to byte, which truncates: 0.5f gives 127.5 and
        /// becomes 127, so a round trip through ToColor above returns 127/255 rather than 0.5.
        /// Channels are handed to FromArgb in alpha, red, green, blue order.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Color ToColor(UnityEngine.Color color)
        {
            return RendaVel.Runtime.Drawing.Color.FromArgb((byte)(color.a * 255), (byte)(color.r * 255), (byte)(color.g * 255), (byte)(color.b * 255));
        }

        /// <summary>
        /// Same scaling as the Drawing.Color conversion above: each float is multiplied by 255 and
        /// truncated, so 1f maps to 255 and 0.999f maps to 254.
        /// </summary>
        public static Color32 ToColor32(ColorF color)
        {
            return new Color32((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
        /// <summary>
        /// Divides each byte by 255 and passes alpha first, matching the argument order used by
        /// ToColorF(Color).
        /// </summary>
        public static ColorF ToColorF(UnityEngine.Color32 color)
        {
            return new ColorF(color.a / 255f, color.r / 255f, color.g / 255f, color.b / 255f);
        }
        /// <summary>
        /// Both types hold byte channels, so the values are copied directly with no scaling.
        /// </summary>
        public static Color32 ToColor32(RendaVel.Runtime.Drawing.Color color)
        {
            return new Color32(color.R, color.G, color.B, color.A);
        }

        /// <summary>
        /// Byte channels are passed unchanged to FromArgb, with alpha first.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Color ToColor(UnityEngine.Color32 color)
        {
            return RendaVel.Runtime.Drawing.Color.FromArgb(color.a, color.r, color.g, color.b);
        }

        /// <summary>
        /// Copies all sixteen elements by name, so mRC in Matrix4F lands in the same row and column
        /// of Matrix4x4; there is no transpose.
        /// </summary>
        public static Matrix4x4 ToMatrix4x4(Matrix4F matrix)
        {
            return new Matrix4x4() { m00 = matrix.m00, m01 = matrix.m01, m02 = matrix.m02, m03 = matrix.m03,
                m10 = matrix.m10, m11 = matrix.m11, m12 = matrix.m12, m13 = matrix.m13,
                m20 = matrix.m20, m21 = matrix.m21, m22 = matrix.m22, m23 = matrix.m23,
                m30 = matrix.m30, m31 = matrix.m31, m32 = matrix.m32, m33 = matrix.m33 };
        }
        /// <summary>
        /// Exact inverse of ToMatrix4x4: the same element names are copied back.
        /// </summary>
        public static Matrix4F ToMatrix4F(Matrix4x4 matrix)
        {
            return new Matrix4F() { m00 = matrix.m00, m01 = matrix.m01, m02 = matrix.m02, m03 = matrix.m03,
                m10 = matrix.m10, m11 = matrix.m11, m12 = matrix.m12, m13 = matrix.m13,
                m20 = matrix.m20, m21 = matrix.m21, m22 = matrix.m22, m23 = matrix.m23,
                m30 = matrix.m30, m31 = matrix.m31, m32 = matrix.m32, m33 = matrix.m33 };
        }

        /// <summary>
        /// Keeps X, Y, Width and Height as they are; Y is not flipped between coordinate systems.
        /// </summary>
        public static Rect ToRect(RendaVel.Runtime.Drawing.RectangleF r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }
        public static RendaVel.Runtime.Drawing.RectangleF ToRectangleF(Rect r)
        {
            return new RendaVel.Runtime.Drawing.RectangleF(r.x, r.y, r.width, r.height);
        }

        /// <summary>
        /// Integer coordinates widen to float without loss.
        /// </summary>
        public static Rect ToRect(RendaVel.Runtime.Drawing.Rectangle r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height);
        }

        /// <summary>
        /// Casts xMin, yMin, width and height to int separately, truncating toward zero: a Rect at
        /// (2.7, -1.5) with size 3.9 x 1.2 becomes a Rectangle at (2, -1) with size 3 x 1.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Rectangle ToRectangle(Rect rect)
        {
            return new RendaVel.Runtime.Drawing.Rectangle((int)rect.xMin, (int)rect.yMin, (int)rect.width, (int)rect.height);
        }

        public static Vector2 ToVector2(RendaVel.Runtime.Drawing.PointF p)
        {
            return new Vector2(p.X, p.Y);
        }
        public static RendaVel.Runtime.Drawing.PointF ToPointF(Vector2 v)
        {
            return new RendaVel.Runtime.Drawing.PointF(v.x, v.y);
        }

        public static Vector2 ToVector2(RendaVel.Runtime.Drawing.Point p)
        {
            return new Vector2(p.X, p.Y);
        }

        /// <summary>
        /// The (int) casts truncate toward zero, so (1.9, -1.9) becomes Point (1, -1).
        /// </summary>
        public static RendaVel.Runtime.Drawing.Point ToPoint(Vector2 v)
        {
            return new RendaVel.Runtime.Drawing.Point((int)v.x, (int)v.y);
        }

        public static Vector2 ToVector2(RendaVel.Runtime.Drawing.SizeF s)
        {
            return new Vector2(s.Width, s.Height);
        }
        public static RendaVel.Runtime.Drawing.SizeF ToSizeF(Vector2 v)
        {
            return new RendaVel.Runtime.Drawing.SizeF(v.x, v.y);
        }

        public static Vector2 ToVector2(RendaVel.Runtime.Drawing.Size s)
        {
            return new Vector2(s.Width, s.Height);
        }
        /// <summary>
        /// Truncates like ToPoint, so a Vector2 of (10.6, 4.2) gives Size 10 x 4.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Size ToSize(Vector2 v)
        {
            return new RendaVel.Runtime.Drawing.Size((int)v.x, (int)v.y);
        }


        public static Vector2 ToVector2(RendaVel.Runtime.Drawing.Vector2F v)
        {
            return new Vector2(v.X, v.Y);
        }
        public static RendaVel.Runtime.Drawing.Vector2F ToVector2F(Vector2 v)
        {
            return new RendaVel.Runtime.Drawing.Vector2F(v.x, v.y);
        }

        public static Vector3 ToVector3(RendaVel.Runtime.Drawing.Vector3F v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }
        public static RendaVel.Runtime.Drawing.Vector3F ToVector3F(Vector3 v)
        {
            return new RendaVel.Runtime.Drawing.Vector3F(v.x, v.y, v.z);
        }

        /// <summary>
        /// Widens by setting z to 0f.
        /// </summary>
        public static Vector3 ToVector3(RendaVel.Runtime.Drawing.Vector2F v)
        {
            return new Vector3(v.X, v.Y, 0f);
        }
        /// <summary>
        /// Drops z; only x and y are kept.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Vector2F ToVector2F(Vector3 v)
        {
            return new RendaVel.Runtime.Drawing.Vector2F(v.x, v.y);
        }

        public static Vector4 ToVector4(RendaVel.Runtime.Drawing.Vector4F v)
        {
            return new Vector4(v.X, v.Y, v.Z, v.W);
        }
        public static RendaVel.Runtime.Drawing.Vector4F ToVector4F(Vector4 v)
        {
            return new RendaVel.Runtime.Drawing.Vector4F(v.x, v.y, v.z, v.w);
        }

        /// <summary>
        /// Widens by setting w to 0f, which marks a direction rather than a point if the result is
        /// used as a homogeneous vector.
        /// </summary>
        public static Vector4 ToVector4(RendaVel.Runtime.Drawing.Vector3F v)
        {
            return new Vector4(v.X, v.Y, v.Z, 0f);
        }
        /// <summary>
        /// Drops w.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Vector3F ToVector3F(Vector4 v)
        {
            return new RendaVel.Runtime.Drawing.Vector3F(v.x, v.y, v.z);
        }

        /// <summary>
        /// Sets both z and w to 0f.
        /// </summary>
        public static Vector4 ToVector4(RendaVel.Runtime.Drawing.Vector2F v)
        {
            return new Vector4(v.X, v.Y, 0f, 0f);
        }
        /// <summary>
        /// Keeps only x and y.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Vector2F ToVector2F(Vector4 v)
        {
            return new RendaVel.Runtime.Drawing.Vector2F(v.x, v.y);
        }

        /// <summary>
        /// Extension method that returns null for a null bitmap. It creates a texture with the same
        /// size, a format chosen by ToTextureFormat and no mip chain (the false argument), then
        /// fills it with SetTextureData. An Alpha bitmap therefore gets an Alpha8 texture, and
        /// SetTextureData copies it through its GetPixel fallback.
        /// </summary>
        public static Texture2D ToTexture2D(this RendaVel.Runtime.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            var texture = new Texture2D(bitmap.Width, bitmap.Height, UnityHelper.ToTextureFormat(bitmap.PixelFormat), false);
            texture.SetTextureData(bitmap);
            return texture;
        }
        /// <summary>
        /// Picks the bitmap format from the texture's own format, so any TextureFormat that
        /// ToPixelFormat does not list (RGBA32, for example) produces a Format32bppArgb bitmap.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Bitmap ToBitmap(Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }
            return ToBitmap(texture, UnityHelper.ToPixelFormat(texture.format));
        }
        /// <summary>
        /// Creates a bitmap the size of the texture in the requested format and fills it with
        /// GetTextureData using the default row order. Returns null for a null texture.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Bitmap ToBitmap(Texture2D texture, RendaVel.Runtime.Drawing.Imaging.PixelFormat format)
        {
            if (texture == null)
            {
                return null;
            }
            var bmp = new RendaVel.Runtime.Drawing.Bitmap(texture.width, texture.height, format);
            texture.GetTextureData(bmp);
            return bmp;
        }
        /// <summary>
        /// Copies the bitmap's pixels into the texture and uploads them with Apply. The bitmap is
        /// locked for reading and unlocked on every path once the lock succeeds. Without flip, the
        /// bitmap's last row becomes the texture's first row; with flip, rows keep their order.
        /// Exceptions thrown while copying are swallowed, so a failed copy leaves the texture
        /// partly written or unchanged, with no error.
        /// </summary>
        public static void SetTextureData(this Texture2D texture, RendaVel.Runtime.Drawing.Bitmap src, bool flip = false)
        {
            // Invalid bitmaps and null arguments are ignored silently.
            if (texture == null || src == null || !src.IsValid)
                return;

            // Attributi del bitmap
            var data = src.LockBits(RendaVel.Runtime.Drawing.Imaging.ImageLockMode.ReadOnly);
            // A null lock result means there is nothing to unlock, so the method returns straight
            // away.
            if (data == null)
            {
                return;
            }
            // Source region: x and y are used both to offset reads inside the bitmap buffer and as
            // the block origin passed to SetPixels.
            var rect = src.Rectangle;
            int x = rect.X;
            int y = rect.Y;
            int width = rect.Width;
            int height = rect.Height;
            // The destination origin is fixed at 0,0. The checks below only use it to clamp the
            // copy size.
            var dstX = 0;
            var dstY = 0;
            var dstWidth = texture.width;
            var dstHeitght = texture.height;
            // With dstX and dstY at 0, this only fires for a texture whose width or height is 0 (0
            // > -1). The lock is released before returning.
            if (dstX > dstWidth - 1 || dstY > dstHeitght - 1)
            {
                src.UnlockBits(data);
                return;
            }
            // Clamps the copy to the texture: a 300 x 200 bitmap into a 256 x 256 texture copies
            // 256 x 200.
            if (dstX + width > dstWidth)
            {
                width = dstWidth - dstX;
            }
            if (dstY + height > dstHeitght)
            {
                height = dstHeitght - dstY;
            }
            // Scan0 is indexed as a byte buffer. Row r of the bitmap starts at r * stride, and
            // pixel c in that row is at c * ByteDepth.
            var bmparray = data.Scan0;
            int stride = data.Stride;
            int pixelsize = data.ByteDepth;

            try
            {
                // Set by each path that has written the pixels. If it is still false after the
                // format switch, the GetPixel fallback below runs.
                var complete = false;
                switch (data.PixelFormat)
                {
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        switch (texture.format)
                        {
                            case TextureFormat.RGB24:
                                // The raw fast path is only taken when the copy covers the whole
                                // texture, because LoadRawTextureData replaces all of the
                                // texture's data.
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    // Reuses the bitmap's TextureTempBuffer when it has one;
                                    // otherwise allocates 3 bytes per pixel, for example 24 bytes
                                    // for a 4 x 2 bitmap.
                                    var texturearray = src.TextureTempBuffer;
                                    if (texturearray == null)
                                    {
                                        texturearray = new byte[height * width * 3];
                                    }
                                    int destptr = 0;

                                    if (!flip)
                                    {
                                        // Walks the bitmap's rows from last to first, so the
                                        // texture's raw data receives the bitmap's bottom row
                                        // first.
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // The bitmap stores each pixel as blue, green, red
                                                // (the Color32 branch below reads red from +2), so
                                                // bytes +2, +1 and +0 are written out in the
                                                // texture's R, G, B order.
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Flip keeps the bitmap's top-to-bottom row order in the
                                        // raw data.
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    // LoadRawTextureData only fills CPU-side memory; the upload
                                    // happens in the Apply call after the switch.
                                    texture.LoadRawTextureData(texturearray);
                                }
                                else
                                {
                                    // Partial copy: Color32 values are converted implicitly to
                                    // Color and written as a width x height block at (x, y) with
                                    // SetPixels.
                                    var texturearray = new Color[height * width];
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // 24-bit pixels have no alpha, so alpha is forced to
                                                // 255 (fully opaque).
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)255);
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)255);
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    // SetPixels expects exactly width * height colors, which
                                    // matches the size of texturearray.
                                    texture.SetPixels(x, y, width, height, texturearray);
                                }
                                complete = true;
                                break;
                            // 24-bit bitmap into a 4-byte ARGB32 texture: each pixel gains an
                            // opaque alpha byte placed in front of R, G and B.
                            case TextureFormat.ARGB32:
                                // Conversione
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    // Always freshly allocated here (4 bytes per pixel);
                                    // TextureTempBuffer is not used for this combination.
                                    var texturearray = new byte[height * width * 4];
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // ARGB32 raw layout is A, R, G, B, so the constant
                                                // alpha comes first.
                                                texturearray[destptr++] = (byte)255;
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = (byte)255;
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    texture.LoadRawTextureData(texturearray);
                                }
                                else
                                {
                                    // Same partial-copy path as for RGB24: SetPixels takes Color
                                    // values regardless of the texture's byte layout.
                                    var texturearray = new Color[height * width];
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)255);
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)255);
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    texture.SetPixels(x, y, width, height, texturearray);
                                }
                                complete = true;
                                break;
                        }
                        break;
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        switch (texture.format)
                        {
                            // A 32-bit bitmap into an RGB24 texture is left incomplete here, so
                            // the GetPixel fallback performs the conversion and discards alpha.
                            case TextureFormat.RGB24:
                                break;
                            case TextureFormat.ARGB32:
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    // Reuses TextureTempBuffer as in the 24-bit case, or allocates
                                    // 4 bytes per pixel.
                                    var texturearray = src.TextureTempBuffer;
                                    if (texturearray == null)
                                    {
                                        texturearray = new byte[height * width * 4];
                                    }
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // The bitmap stores each pixel as B, G, R, A (see
                                                // the Color32 branch below), so bytes +3, +2, +1 and
                                                // +0 give ARGB32's A, R, G, B order.
                                                texturearray[destptr++] = bmparray[srcptr + 3];
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = bmparray[srcptr + 3];
                                                texturearray[destptr++] = bmparray[srcptr + 2];
                                                texturearray[destptr++] = bmparray[srcptr + 1];
                                                texturearray[destptr++] = bmparray[srcptr + 0];
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                    texture.LoadRawTextureData(texturearray);
                                }
                                else
                                {
                                    var texturearray = new Color[height * width];
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // Color32 takes r, g, b, a, so red is read from +2
                                                // and alpha from +3.
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)bmparray[srcptr + 3]);
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                texturearray[destptr++] = new Color32((byte)bmparray[srcptr + 2], (byte)bmparray[srcptr + 1], (byte)bmparray[srcptr + 0], (byte)bmparray[srcptr + 3]);
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                    texture.SetPixels(x, y, width, height, texturearray);
                                }
                                complete = true;
                                break;
                        }
                        break;
                    // Alpha bitmaps take no fast path and always reach the GetPixel fallback
                    // below.
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Alpha:
                        //  Non supportato, non c'è bisogno
                        break;
                }
                // Generic fallback, used for format pairs with no case above. It reads each pixel
                // through GetPixel rather than the raw buffer, so it works for any bitmap format
                // but is slower.
                if (!complete)
                {
                    var texturearray = new Color[height * width];
                    int destptr = 0;
                    for (int i = 0; i < height; i++)
                    {
                        for (int j = 0; j < width; j++)
                        {
                            // Reads row height - 1 - i without flip, matching the reversed row
                            // order of the fast paths; for example, with height 4, output row 0
                            // reads bitmap row 3. Reads go from the bitmap's own origin, while the
                            // write still lands at (x, y).
                            var px = src.GetPixel(j, flip ? i : height - 1 - i);
                            texturearray[destptr++] = new Color32(px.R, px.G, px.B, px.A);
                        }
                    }
                    texture.SetPixels(x, y, width, height, texturearray);
                    complete = true;
                }
                if (complete)
                {
                    // Uploads the pixels. Mipmaps are regenerated only when the texture has more
                    // than one level, as with a mip chain.
                    texture.Apply(texture.mipmapCount > 1);
                }
            }
            catch 
            {
            }
            finally
            {
                // Runs even after a swallowed exception, so the bitmap never stays locked once the
                // copy has started.
                src.UnlockBits(data);
            }
        }

        /// <summary>
        /// Copies texture pixels into an existing bitmap and tries progressively more general
        /// routes: a raw-byte fast path, then GetPixels32, then a decode of a PNG encoding, and
        /// finally a conversion to an ARGB32 copy of the texture followed by a recursive call. The
        /// bitmap is locked for writing only during the first two routes. Row order follows the
        /// same rule as SetTextureData.
        /// </summary>
        public static void GetTextureData(this Texture2D texture, RendaVel.Runtime.Drawing.Bitmap dest, bool flip = false)
        {
            // Null arguments and invalid bitmaps are ignored silently.
            if (texture == null || dest == null || !dest.IsValid)
                return;

            // Attributi del bitmap
            var data = dest.LockBits(RendaVel.Runtime.Drawing.Imaging.ImageLockMode.WriteOnly);
            if (data == null)
            {
                return;
            }
            var rect = dest.Rectangle;
            int x = rect.X;
            int y = rect.Y;
            int width = rect.Width;
            int height = rect.Height;
            var dstX = 0;
            var dstY = 0;
            var dstWidth = texture.width;
            var dstHeitght = texture.height;
            // Only fires for a zero-sized texture, because dstX and dstY are always 0; the lock is
            // released before returning.
            if (dstX > dstWidth - 1 || dstY > dstHeitght - 1)
            {
                dest.UnlockBits(data);
                return;
            }
            // Clamps the copy to the texture size, as in SetTextureData.
            if (dstX + width > dstWidth)
            {
                width = dstWidth - dstX;
            }
            if (dstY + height > dstHeitght)
            {
                height = dstHeitght - dstY;
            }
            var bmparray = data.Scan0;
            int stride = data.Stride;
            int pixelsize = data.ByteDepth;

            // Stays false until some route has filled the bitmap; it decides which of the later
            // routes run.
            bool complete = false;
            try
            {
                switch (dest.PixelFormat)
                {
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format24bppRgb:
                        switch (texture.format)
                        {
                            case TextureFormat.RGB24:
                                // The raw path needs the whole texture, because GetRawTextureData
                                // returns the full image and srcptr walks it from the start.
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    // Raw data begins with the texture's bottom row, so without
                                    // flip it is written into the bitmap from the last row upward.
                                    var texturearray = texture.GetRawTextureData();
                                    int srcptr = 0;
                                    // 3 bytes per pixel sia nella texture che nel bitmap
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int destptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // Texture bytes R, G, B go to bitmap offsets +2, +1
                                                // and +0, because the bitmap stores blue first.
                                                bmparray[destptr + 2] = texturearray[srcptr++];
                                                bmparray[destptr + 1] = texturearray[srcptr++];
                                                bmparray[destptr + 0] = texturearray[srcptr++];
                                                destptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int destptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                bmparray[destptr + 2] = texturearray[srcptr++];
                                                bmparray[destptr + 1] = texturearray[srcptr++];
                                                bmparray[destptr + 0] = texturearray[srcptr++];
                                                destptr += 3;
                                            }
                                        }
                                    }
                                }
                                // Marks the copy complete only if the raw path ran; a clamped size
                                // falls through to the GetPixels32 route.
                                complete = width == dstWidth && height == dstHeitght;
                                break;
                            // ARGB32 texture into a 24-bit bitmap: alpha is discarded. In this
                            // branch srcptr indexes the bitmap and destptr indexes the texture
                            // data.
                            case TextureFormat.ARGB32:
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    var texturearray = texture.GetRawTextureData();
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // Skips the A byte of each A, R, G, B texel.
                                                destptr++;
                                                bmparray[srcptr + 2] = texturearray[destptr++];
                                                bmparray[srcptr + 1] = texturearray[destptr++];
                                                bmparray[srcptr + 0] = texturearray[destptr++];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                destptr++;
                                                bmparray[srcptr + 2] = texturearray[destptr++];
                                                bmparray[srcptr + 1] = texturearray[destptr++];
                                                bmparray[srcptr + 0] = texturearray[destptr++];
                                                srcptr += 3;
                                            }
                                        }
                                    }
                                }
                                complete = width == dstWidth && height == dstHeitght;
                                break;
                        }
                        break;
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb:
                        switch (texture.format)
                        {
                            // A 32-bit bitmap from an RGB24 texture has no raw path, so it goes
                            // through GetPixels32, which supplies alpha.
                            case TextureFormat.RGB24:
                                break;
                            case TextureFormat.ARGB32:
                                if (width == dstWidth && height == dstHeitght)
                                {
                                    var texturearray = texture.GetRawTextureData();
                                    int destptr = 0;
                                    if (!flip)
                                    {
                                        for (int i = height - 1; i >= 0; i--)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                // Texture A, R, G, B map to bitmap offsets +3, +2,
                                                // +1 and +0, the bitmap's B, G, R, A order reversed.
                                                bmparray[srcptr + 3] = texturearray[destptr++];
                                                bmparray[srcptr + 2] = texturearray[destptr++];
                                                bmparray[srcptr + 1] = texturearray[destptr++];
                                                bmparray[srcptr + 0] = texturearray[destptr++];
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        for (int i = 0; i < height; i++)
                                        {
                                            int srcptr = x * pixelsize + (y + i) * stride;
                                            for (int j = 0; j < width; j++)
                                            {
                                                bmparray[srcptr + 3] = texturearray[destptr++];
                                                bmparray[srcptr + 2] = texturearray[destptr++];
                                                bmparray[srcptr + 1] = texturearray[destptr++];
                                                bmparray[srcptr + 0] = texturearray[destptr++];
                                                srcptr += 4;
                                            }
                                        }
                                    }
                                }
                                complete = width == dstWidth && height == dstHeitght;
                                break;
                        }
                        break;
                    case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Alpha:
                        //  Non supportato, non c'è bisogno
                        break;
                }
                // General route that works with any texture format GetPixels32 can read, including
                // clamped sizes and one-byte Alpha bitmaps.
                if (!complete)
                {
                    // Conversione
                    Color32[] texturearray = null;
                    try
                    {
                        // GetPixels32 throws for textures it cannot read; the exception text is
                        // printed and texturearray stays null, which leaves complete false.
                        texturearray = texture.GetPixels32();
                    }
                    catch (System.Exception ex)
                    {
                        PCL.Console.WriteLine(ex.ToString());
                    }
                    if (texturearray != null)
                    {
                        if (!flip)
                        {
                            for (int i = height - 1; i >= 0; i--)
                            {
                                // GetPixels32 is bottom-row first. Row pitch is dstWidth, the
                                // texture width, not the copied width. For example, with
                                // dstHeitght 4 and no flip, bitmap row 0 reads texture row 3,
                                // starting at dstWidth * 3.
                                int srcptr1 = dstWidth * (dstHeitght - i - 1);
                                int srcptr = x * pixelsize + (y + i) * stride;
                                for (int j = 0; j < width; j++)
                                {
                                    Color32 px = texturearray[srcptr1 + j];
                                    // A one-byte pixel stores only alpha, as in an Alpha bitmap;
                                    // the colour channels are skipped.
                                    if (pixelsize == 1)
                                    {
                                        bmparray[srcptr++] = px.a;
                                        continue;
                                    }
                                    // Written in the bitmap's B, G, R order; alpha is added only
                                    // when the pixel has a fourth byte.
                                    bmparray[srcptr++] = px.b;
                                    bmparray[srcptr++] = px.g;
                                    bmparray[srcptr++] = px.r;
                                    if (pixelsize > 3)
                                        bmparray[srcptr++] = px.a;
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < height; i++)
                            {
                                // With flip, bitmap row i reads texture row i directly.
                                int srcptr1 = dstWidth * i;
                                int srcptr = x * pixelsize + (y + i) * stride;
                                for (int j = 0; j < width; j++)
                                {
                                    Color32 px = texturearray[srcptr1 + j];
                                    if (pixelsize == 1)
                                    {
                                        bmparray[srcptr++] = px.a;
                                        continue;
                                    }
                                    bmparray[srcptr++] = px.b;
                                    bmparray[srcptr++] = px.g;
                                    bmparray[srcptr++] = px.r;
                                    if (pixelsize > 3)
                                        bmparray[srcptr++] = px.a;
                                }
                            }
                        }
                        complete = true;
                    }
                }
            }
            catch 
            {
            }
            finally
            {
                dest.UnlockBits(data);
            }

            // Runs after the lock has been released because it draws through Graphics rather than
            // the raw buffer. The texture is encoded to PNG, decoded as a Bitmap, and drawn over
            // the destination after clearing it to Drawing.Color.Empty.
            if (!complete)
            {
                // The as-cast yields null if the decoded image is not a Bitmap.
                var b = Image.FromStream(new MemoryStream(texture.EncodeToPNG())) as RendaVel.Runtime.Drawing.Bitmap;
                using (var g = Drawing.Graphics.FromImage(dest))
                {
                    g.Clear(Drawing.Color.Empty);
                    ((IGraphics)g).DrawImage(b);
                }
            }
            // Last route: converts to an ARGB32 copy and retries. Because the copy is ARGB32, the
            // nested call can never take this branch again, so the recursion is at most one level
            // deep.
            if (!complete && texture.format != TextureFormat.ARGB32)
            {
                // Same size as the source texture, with no mip chain.
                var tex = new Texture2D(texture.width, texture.height, ToTextureFormat(RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb), false);
                try
                {
                    // Graphics.ConvertTexture copies on the GPU, so it can handle formats whose
                    // pixels cannot be read on the CPU. Apply is called before the read-back.
                    UnityEngine.Graphics.ConvertTexture(texture, tex);
                    tex.Apply();
                    // Recursion into this method; the ARGB32 format lets it use the raw or
                    // GetPixels32 routes.
                    tex.GetTextureData(dest);
                }
                catch 
                {
                }
                finally
                {
                    // Object.Destroy is deferred to the end of the frame, which is fine because
                    // tex is no longer used after the nested call returns.
                    UnityEngine.Object.Destroy(tex);
                }
            }
        }


        /// <summary>
        /// Maps each of the three known pixel formats to its Unity texture format; any other value
        /// falls back to ARGB32.
        /// </summary>
        public static TextureFormat ToTextureFormat(RendaVel.Runtime.Drawing.Imaging.PixelFormat format)
        {
            switch (format)
            {
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Alpha:
                    return TextureFormat.Alpha8;
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return TextureFormat.RGB24;
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return TextureFormat.ARGB32;
                default:
                    return TextureFormat.ARGB32;
            }
        }
        /// <summary>
        /// Inverse of ToTextureFormat. Every other TextureFormat, such as RGBA32 or DXT, is treated
        /// as Format32bppArgb, so ToBitmap on such a texture creates a 32-bit bitmap and
        /// GetTextureData copies it through the GetPixels32 route.
        /// </summary>
        public static RendaVel.Runtime.Drawing.Imaging.PixelFormat ToPixelFormat(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                    return RendaVel.Runtime.Drawing.Imaging.PixelFormat.Alpha;
                case TextureFormat.RGB24:
                    return RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format24bppRgb;
                case TextureFormat.ARGB32:
                    return RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb;
                default:
                    return RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb;
            }
        }

        /// <summary>
        /// Only Format32bppArgb gets an explicit render texture format (ARGB32); Alpha,
        /// Format24bppRgb and any other value use the platform's Default format.
        /// </summary>
        public static RenderTextureFormat ToRenderTextureFormat(RendaVel.Runtime.Drawing.Imaging.PixelFormat format)
        {
            switch (format)
            {
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Alpha:
                    return RenderTextureFormat.Default;
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    return RenderTextureFormat.Default;
                case RendaVel.Runtime.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    return RenderTextureFormat.ARGB32;
                default:
                    return RenderTextureFormat.Default;
            }
        }

        /// <summary>
        /// Destroys a Unity object in a way that works both in the editor and in a player. Null,
        /// and objects Unity already reports as destroyed through its overloaded equality operator,
        /// are ignored.
        /// </summary>
        public static void DestroyImmediate(UnityEngine.Object obj)
        {
            if (obj != null)
            {
                // Application.isEditor is true even in play mode inside the editor, so deletion
                // there is always immediate. Object.Destroy cannot be used outside play mode.
                if (Application.isEditor)
                {
                    UnityEngine.Object.DestroyImmediate(obj);
                }
                else
                {
                    // In a player the object is destroyed at the end of the current frame rather
                    // than at once.
                    UnityEngine.Object.Destroy(obj);
                }
            }
        }
    }

}
