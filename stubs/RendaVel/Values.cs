// Stand-in for RendaVel's drawing value types (RendaVel.Runtime.Drawing, a System.Drawing look-alike), written from this project's callers.
using System;

namespace RendaVel.Runtime.Drawing
{
    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public struct PointF
    {
        public float X, Y;
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public struct Size
    {
        public int Width, Height;
        public Size(int w, int h) { Width = w; Height = h; }
    }

    public struct SizeF
    {
        public float Width, Height;
        public SizeF(float w, float h) { Width = w; Height = h; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int w, int h) { X = x; Y = y; Width = w; Height = h; }
        public int Right { get { return X + Width; } set { Width = value - X; } }
        public int Bottom { get { return Y + Height; } set { Height = value - Y; } }
        public bool IsPointInRect(Point p) { return p.X >= X && p.X < Right && p.Y >= Y && p.Y < Bottom; }
    }

    public struct RectangleF
    {
        public float X, Y, Width, Height;
        public RectangleF(float x, float y, float w, float h) { X = x; Y = y; Width = w; Height = h; }
        public float Right { get { return X + Width; } set { Width = value - X; } }
        public float Bottom { get { return Y + Height; } set { Height = value - Y; } }
    }

    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(int a, int r, int g, int b) { return new Color { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b }; }
        public static Color FromArgb(int argb) { return FromArgb((argb >> 24) & 255, (argb >> 16) & 255, (argb >> 8) & 255, argb & 255); }
        public static Color Empty { get { return default(Color); } }
        public static Color Black { get { return FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return FromArgb(255, 255, 255, 255); } }
    }

    public struct ColorF
    {
        public float A, R, G, B;
        public ColorF(float a, float r, float g, float b) { A = a; R = r; G = g; B = b; }
    }

    public struct Vector2F { public float X, Y; public Vector2F(float x, float y) { X = x; Y = y; } }
    public struct Vector3F { public float X, Y, Z; public Vector3F(float x, float y, float z) { X = x; Y = y; Z = z; } }
    public struct Vector4F { public float X, Y, Z, W; public Vector4F(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; } }

    public struct Matrix4F
    {
        public float m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;
    }

    public class Font
    {
        public string Name;
        public float Size;
        public Font(string name, float size) { Name = name; Size = size; }
    }

    public enum StringAlignment { Near, Center, Far }

    public class StringFormat
    {
        public StringAlignment Alignment, LineAlignment;
    }

    public class Pen
    {
        public Color Color;
        public float Width;
        public Pen(Color color, float width = 1f) { Color = color; Width = width; }
    }

    public abstract class Brush { }

    public class SolidBrush : Brush
    {
        public Color Color;
        public SolidBrush(Color color) { Color = color; }
    }

    public static class Brushes
    {
        public static Brush GetSolidBrush(Color color) { return new SolidBrush(color); }
    }
}
