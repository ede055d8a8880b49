// Stand-in for RendaVel's paint component and its event (RendaVelDrawingPaint, PaintEventArgs): Invalidate repaints at once through onPaint, on a plain Graphics, written from this project's callers.
using System;
using System.Collections.Generic;
using RendaVel.Runtime.Drawing;
using UnityEngine;

namespace RendaVel.Runtime.Interaction
{
    public class PaintEventArgs
    {
        public RendaVel.Runtime.Drawing.Graphics Graphics;
        public Rectangle ClipRectangle;
    }

    public class PaintEvent
    {
        readonly List<Action<PaintEventArgs>> listeners = new List<Action<PaintEventArgs>>();
        public void AddListener(Action<PaintEventArgs> a) { listeners.Add(a); }
        public void RemoveListener(Action<PaintEventArgs> a) { listeners.Remove(a); }
        public void Invoke(PaintEventArgs e) { foreach (var a in listeners.ToArray()) a(e); }
    }
}

namespace RendaVel.Runtime.IGUI
{
    using RendaVel.Runtime.Interaction;

    // The canvas covers the screen unless width/height are set.
    public class RendaVelDrawingPaint : MonoBehaviour
    {
        public PaintEvent onPaint = new PaintEvent();
        public int width, height;
        int H { get { return height > 0 ? height : Screen.height; } }

        // `show` prints each active canvas, then the strings of its last repaint at their mouse coordinates (y up).
        static RendaVelDrawingPaint() { Host.onshow += Show; }
        static void Show(System.IO.TextWriter w)
        {
            foreach (var p in FindObjectsOfType<RendaVelDrawingPaint>())
            {
                string path = p.name;
                for (var t = p.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
                w.WriteLine(path + " canvas");
                foreach (var d in RendaVel.Runtime.Drawing.Graphics.drawn)
                    w.WriteLine("  \"" + d.text.Replace("\n", "\\n") + "\" at " + (int)Math.Round(d.x) + " " + (int)Math.Round(p.H - d.y));
            }
        }

        public void Invalidate()
        {
            RendaVel.Runtime.Drawing.Graphics.drawn.Clear();
            var r = new Rectangle(0, 0, width > 0 ? width : Screen.width, height > 0 ? height : Screen.height);
            onPaint.Invoke(new PaintEventArgs { Graphics = new RendaVel.Runtime.Drawing.Graphics(), ClipRectangle = r });
        }
    }
}
