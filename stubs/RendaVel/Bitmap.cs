// Stand-in for RendaVel's Image, Bitmap and RendaVel.Runtime.Drawing.Imaging (real pixels, stored B,G,R(,A) per pixel, rows top-down; PNG/JPEG read through StbImageSharp), written from this project's callers.
using System.IO;
using RendaVel.Runtime.Drawing.Imaging;
using StbImageSharp;

namespace RendaVel.Runtime.Drawing.Imaging
{
    public enum PixelFormat { Alpha, Format24bppRgb, Format32bppArgb }
    public enum ImageLockMode { ReadOnly, WriteOnly, ReadWrite }

    public class BitmapData
    {
        public byte[] Scan0;
        public int Stride, ByteDepth;
        public PixelFormat PixelFormat;
    }
}

namespace RendaVel.Runtime.Drawing
{
    public abstract class Image
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }

        public static Image FromStream(Stream stream)
        {
            var img = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            var bmp = new Bitmap(img.Width, img.Height, PixelFormat.Format32bppArgb);
            for (int i = 0; i < img.Width * img.Height; i++)
            {
                bmp.Pixels[i * 4] = img.Data[i * 4 + 2];
                bmp.Pixels[i * 4 + 1] = img.Data[i * 4 + 1];
                bmp.Pixels[i * 4 + 2] = img.Data[i * 4];
                bmp.Pixels[i * 4 + 3] = img.Data[i * 4 + 3];
            }
            return bmp;
        }
    }

    public class Bitmap : Image
    {
        internal readonly byte[] Pixels;
        public readonly PixelFormat PixelFormat;
        public readonly int ByteDepth;
        public byte[] TextureTempBuffer;

        public Bitmap(int width, int height, PixelFormat format = PixelFormat.Format32bppArgb)
        {
            Width = width; Height = height; PixelFormat = format;
            ByteDepth = format == PixelFormat.Alpha ? 1 : format == PixelFormat.Format24bppRgb ? 3 : 4;
            Pixels = new byte[width * height * ByteDepth];
        }

        public bool IsValid { get { return Width > 0 && Height > 0; } }
        public Rectangle Rectangle { get { return new Rectangle(0, 0, Width, Height); } }

        public Color GetPixel(int x, int y)
        {
            int p = (y * Width + x) * ByteDepth;
            if (ByteDepth == 1) return Color.FromArgb(Pixels[p], 0, 0, 0);
            return Color.FromArgb(ByteDepth == 4 ? Pixels[p + 3] : 255, Pixels[p + 2], Pixels[p + 1], Pixels[p]);
        }

        public void SetPixel(int x, int y, Color c)
        {
            int p = (y * Width + x) * ByteDepth;
            if (ByteDepth == 1) { Pixels[p] = c.A; return; }
            Pixels[p] = c.B; Pixels[p + 1] = c.G; Pixels[p + 2] = c.R;
            if (ByteDepth == 4) Pixels[p + 3] = c.A;
        }

        // The data's Scan0 is the bitmap's own buffer: writes go straight to the pixels.
        public BitmapData LockBits(ImageLockMode mode)
        {
            return new BitmapData { Scan0 = Pixels, Stride = Width * ByteDepth, ByteDepth = ByteDepth, PixelFormat = PixelFormat };
        }

        public void UnlockBits(BitmapData data) { }
    }
}
