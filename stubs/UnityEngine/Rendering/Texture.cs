// Stand-in for Unity's textures, ImageConversion, Graphics and GL (Texture2D keeps real pixels, bottom row first; PNG/JPG through StbImageSharp/StbImageWriteSharp; nothing is drawn), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, BC7 = 25, DXT1Crunched = 28, DXT5Crunched = 29, ETC2_RGBA8 = 47, ASTC_4x4 = 48 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        internal int w, h;
        internal Color32[] px = new Color32[0];
        internal TextureFormat fmt = TextureFormat.RGBA32;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        /// <summary>
        /// This is always 1, because the mipChain and mipCount constructor arguments are ignored. A
        /// Unity texture built with a mip chain reports the full number of mip levels.
        /// </summary>
        public virtual int mipmapCount => 1;
        public virtual bool isReadable => true;
        public Vector2 texelSize => new Vector2(1f / Math.Max(1, w), 1f / Math.Max(1, h));
        internal override Object CloneObject() { var t = (Texture)MemberwiseCloneOf(this); t.px = (Color32[])px.Clone(); return t; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height, textureFormat); }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, true) { }
        void Init(int width, int height, TextureFormat f)
        {
            w = Math.Max(1, width); h = Math.Max(1, height); fmt = f;
            px = Enumerable.Repeat(new Color32(205, 205, 205, 255), w * h).ToArray();
        }
        public TextureFormat format => fmt;
        /// <summary>
        /// Each call builds a new 4x4 texture. Unity returns one shared built-in texture, so
        /// changes made to it here do not carry over between calls.
        /// </summary>
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray()); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels32(new Color32[16].Select(_ => new Color32(0, 0, 0, 0)).ToArray()); return t; } }

        int Clamp(int v, int n) => wrapMode == TextureWrapMode.Repeat ? ((v % n) + n) % n : Math.Clamp(v, 0, n - 1);
        public Color GetPixel(int x, int y) => px[Clamp(y, h) * w + Clamp(x, w)];
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * w - 0.5f, y = v * h - 0.5f; int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y); float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) px[y * w + x] = c; }
        public Color[] GetPixels() => px.Select(c => (Color)c).ToArray();
        public Color[] GetPixels(int miplevel) => GetPixels();
        public Color[] GetPixels(int x, int y, int bw, int bh)
        {
            var r = new Color[bw * bh];
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])px.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();
        public void SetPixels(Color[] c) { for (int i = 0; i < px.Length && i < c.Length; i++) px[i] = c[i]; }
        public void SetPixels(Color[] c, int miplevel) => SetPixels(c);
        public void SetPixels(int x, int y, int bw, int bh, Color[] c)
        {
            for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, c[j * bw + i]);
        }
        public void SetPixels32(Color32[] c) { for (int i = 0; i < px.Length && i < c.Length; i++) px[i] = c[i]; }
        public void SetPixels32(Color32[] c, int miplevel) => SetPixels32(c);
        /// <summary>
        /// Pixels are already live, so this does nothing, and makeNoLongerReadable is ignored. In
        /// Unity, Apply(…, true) frees the CPU copy and isReadable becomes false.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// The format is left unchanged. Unity converts the texture to a compressed format, so the
        /// format property reads differently afterwards.
        /// </summary>
        public void Compress(bool highQuality) { }
        public bool Resize(int width, int height) { Init(width, height, fmt); return true; }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format); return true; }
        public bool Reinitialize(int width, int height) => Resize(width, height);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) => Resize(width, height, format, hasMipMap);

        // Reads back from RenderTexture.active: nothing is rendered, so the region comes out blank.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
        }

        int Bpp => fmt == TextureFormat.Alpha8 ? 1 : fmt == TextureFormat.RGB24 ? 3 : 4;
        /// <summary>
        /// Formats other than Alpha8, RGB24, ARGB32 and BGRA32 are written as 4 bytes of RGBA per
        /// pixel. Half, float, 16-bit, 565 and block-compressed formats do not get their true
        /// layout, and no mip levels are included, unlike Unity's raw data.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            int b = Bpp; var r = new byte[px.Length * b];
            for (int i = 0; i < px.Length; i++)
            {
                var c = px[i]; int o = i * b;
                switch (fmt)
                {
                    case TextureFormat.Alpha8: r[o] = c.a; break;
                    case TextureFormat.RGB24: r[o] = c.r; r[o + 1] = c.g; r[o + 2] = c.b; break;
                    case TextureFormat.ARGB32: r[o] = c.a; r[o + 1] = c.r; r[o + 2] = c.g; r[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: r[o] = c.b; r[o + 1] = c.g; r[o + 2] = c.r; r[o + 3] = c.a; break;
                    default: r[o] = c.r; r[o + 1] = c.g; r[o + 2] = c.b; r[o + 3] = c.a; break;
                }
            }
            return r;
        }
        public void LoadRawTextureData(byte[] data)
        {
            int b = Bpp;
            for (int i = 0; i < px.Length && (i + 1) * b <= data.Length; i++)
            {
                int o = i * b;
                px[i] = fmt switch
                {
                    TextureFormat.Alpha8 => new Color32(255, 255, 255, data[o]),
                    TextureFormat.RGB24 => new Color32(data[o], data[o + 1], data[o + 2], 255),
                    TextureFormat.ARGB32 => new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]),
                    TextureFormat.BGRA32 => new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]),
                    _ => new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]),
                };
            }
        }

        // Shelf packing, tallest first; the whole set is halved until it fits maxSize. Rects are in UV space.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048, bool makeNoLongerReadable = false)
        {
            int n = textures.Length; var pos = new (int x, int y, int w, int h)[n];
            float scale = 1; int aw, ah;
            while (true)
            {
                var sz = textures.Select(t => (w: t == null ? 0 : Math.Max(1, (int)(t.w * scale)), h: t == null ? 0 : Math.Max(1, (int)(t.h * scale)))).ToArray();
                long area = sz.Sum(s => (long)(s.w + padding) * (s.h + padding));
                aw = 1; while (aw < Math.Max(sz.Max(s => s.w + padding), (int)Math.Ceiling(Math.Sqrt(area)))) aw *= 2;
                aw = Math.Min(aw, maximumAtlasSize);
                int x = 0, y = 0, row = 0; bool fits = sz.All(s => s.w <= aw);
                foreach (int i in Enumerable.Range(0, n).OrderByDescending(i => sz[i].h))
                {
                    if (sz[i].w == 0) { pos[i] = (0, 0, 0, 0); continue; }
                    if (x + sz[i].w > aw) { x = 0; y += row + padding; row = 0; }
                    pos[i] = (x, y, sz[i].w, sz[i].h); x += sz[i].w + padding; row = Math.Max(row, sz[i].h);
                }
                ah = 1; while (ah < y + row) ah *= 2;
                if (fits && ah <= maximumAtlasSize) break;
                scale /= 2;
            }
            Init(aw, ah, fmt);
            px = new Color32[aw * ah];
            var rects = new Rect[n];
            for (int i = 0; i < n; i++)
            {
                var p = pos[i]; var t = textures[i];
                if (t == null || p.w == 0) continue;
                for (int j = 0; j < p.h; j++) for (int k = 0; k < p.w; k++)
                    px[(p.y + j) * aw + p.x + k] = p.w == t.w && p.h == t.h ? t.px[j * t.w + k] : (Color32)t.GetPixelBilinear((k + 0.5f) / p.w, (j + 0.5f) / p.h);
                rects[i] = new Rect((float)p.x / aw, (float)p.y / ah, (float)p.w / aw, (float)p.h / ah);
            }
            return rects;
        }

        internal void CopyFrom(Texture2D s)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) px[j * w + i] = s.GetPixelBilinear((i + 0.5f) / w, (j + 0.5f) / h);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
        { w = width; h = height; this.depth = depth; this.format = format; }
        public bool Create() => true;
        public bool IsCreated() => true;
        public void Release() { }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
            => new RenderTexture(width, height, depthBuffer, format, readWrite);
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            // Resize keeps the texture's existing format. Unity's LoadImage switches the texture
            // to RGBA32 or ARGB32 for PNG and to RGB24 for JPG.
            tex.Resize(img.Width, img.Height);
            var p = new Color32[img.Width * img.Height];
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int o = ((img.Height - 1 - y) * img.Width + x) * 4;
                    p[y * img.Width + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                }
            tex.px = p;
            return true;
        }
        static byte[] TopDown(Texture2D t)
        {
            var b = new byte[t.w * t.h * 4];
            for (int y = 0; y < t.h; y++)
                for (int x = 0; x < t.w; x++)
                {
                    var c = t.px[y * t.w + x]; int o = ((t.h - 1 - y) * t.w + x) * 4;
                    b[o] = c.r; b[o + 1] = c.g; b[o + 2] = c.b; b[o + 3] = c.a;
                }
            return b;
        }
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(TopDown(tex), tex.w, tex.h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75)
        {
            var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(TopDown(tex), tex.w, tex.h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit overloads, and DrawTexture, leave their target untouched. Unity copies or
        /// renders the source into dest, optionally through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat = null, int pass = -1) { }
        public static bool ConvertTexture(Texture src, Texture dst) { if (src is Texture2D s && dst is Texture2D d) d.CopyFrom(s); return true; }
        /// <summary>
        /// This resamples bilinearly into dst's size, and only between two Texture2Ds. Unity's
        /// CopyTexture copies texels exactly and requires matching sizes and compatible formats,
        /// not scaling.
        /// </summary>
        public static void CopyTexture(Texture src, Texture dst) => ConvertTexture(src, dst);
    }

    public static class GL
    {
        public static bool sRGBWrite { get; set; }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
        public static void LoadOrtho() { }
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1) { }
    }
}
