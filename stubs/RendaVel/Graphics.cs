// Stand-in for RendaVel's Graphics/IGraphics (a plain renderer: it draws nothing on the canvas, measures text and keeps each string drawn with its position; on a Bitmap, Clear and DrawImage set real pixels), written from this project's callers.
using System;
using System.Collections.Generic;
using RendaVel.Runtime.Drawing.Drawing2D;

namespace RendaVel.Runtime.Drawing
{
    public interface IGraphics
    {
        SizeF MeasureString(string text, Font font);
        void SetClip(Rectangle clip);
        void ResetClip();
        void DrawImage(Image image);
    }

    public class Graphics : IGraphics, IDisposable
    {
        // Strings drawn since the last repaint: text and the centre of the text in canvas pixels (y down).
        public static readonly List<(string text, float x, float y)> drawn = new List<(string text, float x, float y)>();

        Matrix transform = new Matrix();
        readonly Bitmap target;
        public PixelOffsetMode PixelOffsetMode;
        public InterpolationMode InterpolationMode;

        internal Graphics() { }
        Graphics(Bitmap bitmap) { target = bitmap; }
        public static Graphics FromImage(Image image) { return new Graphics(image as Bitmap); }

        public Matrix Transform { get { return transform.Clone(); } set { transform = value == null ? new Matrix() : value.Clone(); } }

        public SizeF MeasureString(string text, Font font)
        {
            return new SizeF(0.6f * font.Size * (text ?? "").Length, 1.2f * font.Size);
        }

        public void DrawString(string text, Font font, Color color, RectangleF rect, StringFormat sf)
        {
            transform.Transform(ref rect);
            SizeF s = MeasureString(text, font);
            s = new SizeF(s.Width * transform.M11, s.Height * transform.M22);
            drawn.Add((text, Place(rect.X, rect.Width, s.Width, sf.Alignment), Place(rect.Y, rect.Height, s.Height, sf.LineAlignment)));
        }

        static float Place(float start, float room, float size, StringAlignment a)
        {
            return a == StringAlignment.Near ? start + size / 2 : a == StringAlignment.Far ? start + room - size / 2 : start + room / 2;
        }

        public void Clear(Color color)
        {
            if (target == null) return;
            for (int y = 0; y < target.Height; y++)
                for (int x = 0; x < target.Width; x++) target.SetPixel(x, y, color);
        }

        public void DrawImage(Image image)
        {
            var src = image as Bitmap;
            if (target == null || src == null) return;
            for (int y = 0; y < Math.Min(src.Height, target.Height); y++)
                for (int x = 0; x < Math.Min(src.Width, target.Width); x++) target.SetPixel(x, y, src.GetPixel(x, y));
        }

        /// <summary>
        /// Clipping is not kept in this stub, so nothing drawn or recorded is ever cut to the clip
        /// rectangle, unlike RendaVel's Graphics, which limits drawing to it.
        /// </summary>
        public void SetClip(Rectangle clip) { }
        public void ResetClip() { }
        /// <summary>
        /// These draw nothing in this stub, on a Bitmap or on the canvas, unlike RendaVel's
        /// Graphics, which draws the line, rectangle or path.
        /// </summary>
        public void DrawLine(Pen pen, float x1, float y1, float x2, float y2) { }
        public void FillRectangle(Color color, float x, float y, float w, float h) { }
        public void FillPath(Brush brush, GraphicsPath path) { }
        public void FillPath(Color color, GraphicsPath path) { }
        public void DrawPath(Pen pen, GraphicsPath path) { }
        public void DrawPath(Color color, GraphicsPath path) { }
        public void Dispose() { }
    }
}
