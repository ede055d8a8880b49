// Stand-in for RendaVel's RendaVel.Runtime.Drawing.Drawing2D (matrix and paths with real maths; nothing is rasterised), written from this project's callers.
using System;
using System.Collections.Generic;

namespace RendaVel.Runtime.Drawing.Drawing2D
{
    public enum FillMode { Alternate, Winding }
    public enum PixelOffsetMode { Default, HighSpeed, HighQuality, None, Half }
    public enum InterpolationMode { Default, Low, High, Bilinear, Bicubic, NearestNeighbor, HighQualityBilinear, HighQualityBicubic }

    // 2D affine matrix, row-vector convention: p' = (x, y, 1) * M; new operations are prepended.
    public class Matrix
    {
        public float M11 = 1, M12, M21, M22 = 1, OffsetX, OffsetY;

        public Matrix Clone() { return (Matrix)MemberwiseClone(); }

        void Prepend(float a, float b, float c, float d, float e, float f)
        {
            float n11 = a * M11 + b * M21, n12 = a * M12 + b * M22;
            float n21 = c * M11 + d * M21, n22 = c * M12 + d * M22;
            float nx = e * M11 + f * M21 + OffsetX, ny = e * M12 + f * M22 + OffsetY;
            M11 = n11; M12 = n12; M21 = n21; M22 = n22; OffsetX = nx; OffsetY = ny;
        }

        public void Scale(float sx, float sy) { Prepend(sx, 0, 0, sy, 0, 0); }
        public void Translate(float dx, float dy) { Prepend(1, 0, 0, 1, dx, dy); }

        public PointF Apply(PointF p) { return new PointF(p.X * M11 + p.Y * M21 + OffsetX, p.X * M12 + p.Y * M22 + OffsetY); }

        public void Transform(ref RectangleF r)
        {
            PointF a = Apply(new PointF(r.X, r.Y)), b = Apply(new PointF(r.Right, r.Bottom));
            r = new RectangleF(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
        }
    }

    public class GraphicsPath
    {
        public FillMode FillMode;
        public readonly List<PointF> Points = new List<PointF>();

        public void AddLine(float x1, float y1, float x2, float y2) { Points.Add(new PointF(x1, y1)); Points.Add(new PointF(x2, y2)); }

        // Angles in degrees, clockwise from the x axis (y down); the arc lies on the ellipse inscribed in the rectangle.
        public void AddArc(float x, float y, float w, float h, float start, float sweep)
        {
            // An arc is kept as nine sampled points, one every eighth of the sweep (every 45
            // degrees for an ellipse's 360), so a path built from it is a polygon of those points,
            // unlike a real GraphicsPath, which keeps the arc as a curve.
            for (int i = 0; i <= 8; i++)
            {
                double t = (start + sweep * i / 8.0) * Math.PI / 180.0;
                Points.Add(new PointF(x + w / 2 + (float)(w / 2 * Math.Cos(t)), y + h / 2 + (float)(h / 2 * Math.Sin(t))));
            }
        }
        public void AddArc(RectangleF r, float start, float sweep) { AddArc(r.X, r.Y, r.Width, r.Height, start, sweep); }
        public void AddEllipse(float x, float y, float w, float h) { AddArc(x, y, w, h, 0, 360); }
        public void AddRectangle(RectangleF r)
        {
            Points.Add(new PointF(r.X, r.Y)); Points.Add(new PointF(r.Right, r.Y));
            Points.Add(new PointF(r.Right, r.Bottom)); Points.Add(new PointF(r.X, r.Bottom));
        }
        /// <summary>
        /// Nothing happens here, so figures are neither closed nor separated and every point stays
        /// in one list, unlike a real GraphicsPath, which closes the figure and starts a new one.
        /// </summary>
        public void CloseFigure() { }
        public PointF GetLastPoint() { return Points.Count == 0 ? new PointF() : Points[Points.Count - 1]; }
    }
}
