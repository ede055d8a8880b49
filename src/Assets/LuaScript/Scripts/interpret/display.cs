/*
 * Renders a block-based program editor onto a RendaVel paint surface. Start hooks Paint_onPaint,
 * which stores the paint arguments in the static ge that every static helper draws through. draw
 * then lays out the palette, the program, a live drop preview, the dragged block and the
 * scrollbars. Block outlines are built by feeding relative moves to addpart, which keeps a
 * three-point window in static fields and asks addcorner for a rounded fillet at each corner
 * before appending lines and arcs to the shared m_path. drawblock sizes a block from its parsed
 * name units, traces an outline for its type, paints it unless calconly is set, and places text,
 * input slots and nested value blocks, writing their positions back into the block list. While a
 * drag or move hovers over a landing spot, draw splices the candidate block into the live program,
 * renders it, then restores a snapshot taken by duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RendaVel;
using RendaVel.Runtime;


using RendaVel.Runtime.IGUI;
using RendaVel.Runtime.Interaction;
using RendaVel.Runtime.Drawing;
using RendaVel.Runtime.Drawing.Drawing2D;
using Color = RendaVel.Runtime.Drawing.Color;
using Font = RendaVel.Runtime.Drawing.Font;


/// <summary>
/// MonoBehaviour that needs a RendaVelDrawingPaint on the same GameObject. Most members are static,
/// so the paint state (ge, m_path, addpart's cursor) is one shared set for every caller.
/// </summary>
public class display: MonoBehaviour {
	/// <summary>
	/// Arguments of the paint call in progress. Paint_onPaint sets it before draw, and every static
	/// drawing helper reaches Graphics through it, so those helpers only work inside a paint.
	/// </summary>
	public static PaintEventArgs ge;
	int ucount = 0;
	/// <summary>
	/// pcount counts paint calls that got past the reentry guard; ucount counts Update frames.
	/// </summary>
	int pcount = 0;
	public Text debug;

	/// <summary>
	/// Looked up with GetComponent on each access rather than cached.
	/// </summary>
	private RendaVelDrawingPaint Paint { get { return gameObject.GetComponent<RendaVelDrawingPaint>(); } }

	/// <summary>
	/// Count of pending repaint requests. draw adds to it whenever a render call reports non-zero
	/// or a scroll offset had to be clamped, and Update drains it.
	/// </summary>
	public static int pleaseinvalidate = 0;

	/// <summary>
	/// Each frame that has pending requests invalidates the paint surface.
	/// </summary>
	void Update() {
		ucount++;

		if (pleaseinvalidate > 0) {

			// The counter only drops once more than 1000 ms have passed since
			// talsaromain.openscratchtime. Within that first second, requests are kept and the
			// surface is invalidated every frame.
			if (System.Environment.TickCount - talsaromain.openscratchtime > 1000) {
				pleaseinvalidate--;
			}
			Paint.Invalidate ();
		}
	}

	/// <summary>
	/// Draws txt in black at (x, y) in a 20-unit Arial font scaled by iscratch.globalscale. The box
	/// is exactly the measured text size, and drawstringinrect indents it 5 units because the
	/// alignment is Near.
	/// </summary>
	public static void displayinfos(int x, int y, string txt) {
		Font font = new Font("Arial", 20 * iscratch.globalscale);
		RectangleF BB = new RectangleF();
		SizeF size2 = measurestring(txt, font);
		BB.X = x;
		BB.Y = y;
		BB.Width = size2.Width;
		BB.Height = size2.Height;



		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Near;
		sf.LineAlignment = StringAlignment.Center;

		drawstringinrect(txt, font, Color.FromArgb(255, (0), (0), (0)), BB, sf);
	}



	/// <summary>
	/// Clips later drawing to a rectangle at (x, y) whose size is divided by scale. For example, cx
	/// = 600 at scale 1.5 gives a 400-wide clip; the int cast truncates fractions.
	/// </summary>
	public static void setclip(int x, int y, uint cx, uint cy, float scale) {
		Rectangle clip = new Rectangle(x, y, (int)(cx / scale), (int)(cy / scale));
		((IGraphics)ge.Graphics).SetClip(clip);
	}




	/// <summary>
	/// Largest point coordinates seen by addpart since draw last reset them; draw turns them into
	/// the scrollable extent.
	/// </summary>
	public static int __maxx = 0;
	public static int __maxy = 0;

	/// <summary>
	/// Absolute position reached by the last addpart move; each relative move is added to it.
	/// </summary>
	static double LASTX;
	static double LASTY;

	/// <summary>
	/// Starting point of the current outline, used by closefigure to draw the closing edge.
	/// </summary>
	static double FIRSTX;
	static double FIRSTY;

	/// <summary>
	/// Number of points addpart has taken since the outline's first point. Phases 0 and 1 fill the
	/// window; 2 or more means a full corner is available.
	/// </summary>
	static int phase;

	static double line1x1;
	static double line1y1;
	static double line1x2;
	static double line1y2;
	static double line2x1;
	static double line2y1;
	static double line2x2;
	static double line2y2;
	/// <summary>
	/// End of what addpart last emitted, either an arc end or a line end, so the next segment
	/// starts exactly there and lines and arcs join. drawblock declares a local P that hides this
	/// field.
	/// </summary>
	static PointF P = new PointF();


	static int cornum = 0;


	static int partcount = 0;

	/// <summary>
	/// Path that addpart, drawblock, rendercatname and drawbutton build into. Those three methods
	/// replace it with a new path before starting a shape, so an outline's segments accumulate only
	/// between those resets.
	/// </summary>
	static GraphicsPath m_path = new GraphicsPath();


	static int addcorner(double line1X1, double line1Y1, ref double line1X2, ref double line1Y2, ref double line2X1, ref double line2Y1, double line2X2, double line2Y2, double radius, ref double arcX, ref double arcY, ref double arcWidth, ref double arcHeight, ref double arcStartAngle, ref double arcSweepAngle) {
		// Outputs are zeroed first so an early collinear return hands the caller an empty arc.
		arcX = 0;
		arcY = 0;
		arcWidth = 0;
		arcHeight = 0;
		arcStartAngle = 0;
		arcSweepAngle = 0;


		double line1Angle = System.Math.Atan2(line1Y1 - line1Y2, line1X1 - line1X2);

		double line2Angle = System.Math.Atan2(line2Y2 - line2Y1, line2X2 - line2X1);
		double angleDiff = line2Angle - line1Angle;

		if (angleDiff == 0 || System.Math.Abs(angleDiff) == System.Math.PI) {

			return 0;
		}

		double tan = System.Math.Tan(angleDiff / 2);

		// distance is how far each tangent point lies from the corner, and its sign follows the
		// turn direction. Example: p1=(0,0), p2=(100,0), p3=(100,100) give line1Angle=π,
		// line2Angle=π/2, angleDiff=-π/2, tan=-1, so distance=-20 for radius 20, and the tangent
		// points land 20 from the corner at (80,0) and (100,20).
		double distance = radius / tan;

		// segment lengths of the to-be-filleted corner (before applying the radius)
		double line1Segment = System.Math.Sqrt(System.Math.Pow(line1X1 - line1X2, 2) + System.Math.Pow(line1Y1 - line1Y2, 2));
		double line2Segment = System.Math.Sqrt(System.Math.Pow(line2X1 - line2X2, 2) + System.Math.Pow(line2Y1 - line2Y2, 2));

		double line1FilletedRadius = radius;

		// If the fillet would use more than half of either leg, distance is cut to half the
		// shorter leg (keeping its sign) and the radius is recomputed to fit. Two fillets sharing
		// one edge therefore never claim more than that edge. Example: a right angle with legs 15
		// and 60 gets distance ±7.5 and radius 7.5.
		if (System.Math.Abs(distance) > line1Segment / 2 || System.Math.Abs(distance) > line2Segment / 2) {
			if (distance < 0)
				distance = -System.Math.Min(line1Segment / 2, line2Segment / 2);
			else
				distance = System.Math.Min(line1Segment / 2, line2Segment / 2);

			line1FilletedRadius = distance * System.Math.Tan(angleDiff / 2);
		}

		// new line end of the original line 1
		double line1PtNewX = line1X2 + System.Math.Abs(distance) * System.Math.Cos(line1Angle);
		double line1PtNewY = line1Y2 + System.Math.Abs(distance) * System.Math.Sin(line1Angle);

		// new line start of the original line 2
		double line2PtNewX = line2X1 + System.Math.Abs(distance) * System.Math.Cos(line2Angle);
		double line2PtNewY = line2Y1 + System.Math.Abs(distance) * System.Math.Sin(line2Angle);

		// the fillet's center point
		double midAngle = line1Angle + angleDiff / 2;

		// The centre lies on the bisector at radius / sin(angleDiff/2) from the corner. When
		// distance is negative this quotient is negative too, so the subtraction below flips it
		// back toward the inner side. In the example, midAngle=3π/4, radiusOffsetMove≈-28.28, and
		// the centre is (80,20).
		double radiusOffsetMove = line1FilletedRadius / System.Math.Sin(angleDiff / 2);


		double radiusOffsetMoveX, radiusOffsetMoveY;
		// The (float) casts round the centre to single precision before the angle and box
		// calculations.
		if (distance > 0) {
			radiusOffsetMoveX = (float)(line1X2 + radiusOffsetMove * System.Math.Cos(midAngle));
			radiusOffsetMoveY = (float)(line1Y2 + radiusOffsetMove * System.Math.Sin(midAngle));

		} else {
			radiusOffsetMoveX = (float)(line1X2 - radiusOffsetMove * System.Math.Cos(midAngle));
			radiusOffsetMoveY = (float)(line1Y2 - radiusOffsetMove * System.Math.Sin(midAngle));

		}


		// Start and sweep come from the centre's angles to each tangent point. In the example,
		// Angle1=-π/2 and Angle2=0, giving a quarter-turn sweep.
		double Angle1 = System.Math.Atan2(line1PtNewY - radiusOffsetMoveY, line1PtNewX - radiusOffsetMoveX);

		double Angle2 = System.Math.Atan2(line2PtNewY - radiusOffsetMoveY, line2PtNewX - radiusOffsetMoveX);

		double StartAngle = Angle1;
		double SweepAngle = Angle2 - Angle1;


		// Two Atan2 results can differ by up to a full turn. A sweep beyond ±π is wrapped by one
		// full turn so the arc takes the short way round the centre.
		if ((SweepAngle) > System.Math.PI) SweepAngle = -(6.283185307179586 - SweepAngle); else
			if (SweepAngle < -System.Math.PI) SweepAngle = 6.283185307179586 + SweepAngle;

		// AddArc wants the bounding box of the whole circle and angles in degrees. The example
		// yields box (60,0,40,40), start -90 and sweep 90.
		arcX = (radiusOffsetMoveX - line1FilletedRadius);
		arcY = (radiusOffsetMoveY - line1FilletedRadius);
		arcWidth = (line1FilletedRadius * 2);
		arcHeight = (line1FilletedRadius * 2);
		arcStartAngle = (StartAngle * 57.29577951308232);
		arcSweepAngle = (SweepAngle * 57.29577951308232);



		// The shortened endpoints go back to the caller so the straight parts stop and start at
		// the tangent points.
		line1X2 = (line1PtNewX);
		line1Y2 = (line1PtNewY);
		line2X1 = (line2PtNewX);
		line2Y1 = (line2PtNewY);

		cornum++;

		// filleted segment
		return 1;
	}



	/// <summary>
	/// Feeds one point of an outline. first != 0 sets an absolute start and resets the window;
	/// every other call is a relative move. A segment is emitted only on the call after its end
	/// point, once the next direction is known and its far corner can be filleted. So the third
	/// point emits the first segment, each later point emits the previous one, and the final
	/// segment is left to CloseFigure or closefigure. dontdraw != 0 skips emitting the segment but
	/// still advances; nocorner != 0 emits it with a sharp corner.
	/// </summary>
	static void addpart(int first, int dontdraw, int nocorner, double X, double Y) {

		partcount++;

		__maxx = System.Math.Max(__maxx, (int)X);
		__maxy = System.Math.Max(__maxy, (int)Y);

		if (first != 0) {
			FIRSTX = X;
			FIRSTY = Y;

			LASTX = X;
			LASTY = Y;

			phase = 0;
			line1x1 = X;
			line1y1 = Y;
			return;
		} else {
			// Relative move: X and Y become absolute here. For example, from (10,50) a move of
			// (0,-30) reaches (10,20).
			X += LASTX;
			Y += LASTY;

			LASTX = X;
			LASTY = Y;
		}

		if (phase == 0) {
			line1x2 = X;
			line1y2 = Y;

			line2x1 = X;
			line2y1 = Y;

			phase++;
		} else if (phase == 1) {
			line2x2 = X;
			line2y2 = Y;
			phase++;
		} else {
			line1x1 = P.X;
			line1y1 = P.Y;

			line1x2 = line2x2;
			line1y2 = line2y2;

			line2x1 = line2x2;
			line2y1 = line2y2;

			line2x2 = X;
			line2y2 = Y;
		}

		if (phase >= 2) {
			// With dontdraw, the segment is skipped and P jumps to its end, so the next segment
			// starts there. drawblock uses this after adding its own arc over that stretch.
			if (dontdraw != 0) {
				P.X = (float)line1x2;
				P.Y = (float)line1y2;
			} else {
				double arcx = 0;
				double arcy = 0;
				double arcWidth = 0;
				double arcHeight = 0;
				double arcStartAngle = 0;
				double arcSweepAngle = 0;
				// Fillets always ask for radius 20, which addcorner reduces on short legs.
				int ret = (nocorner != 0) ? 0 : addcorner(line1x1, line1y1, ref line1x2, ref line1y2, ref line2x1, ref line2y1, line2x2, line2y2, 20, ref arcx, ref arcy, ref arcWidth, ref arcHeight, ref arcStartAngle, ref arcSweepAngle);

				// addcorner has already moved line1x2/line1y2 to the first tangent point, so this
				// line stops where the arc begins.
				m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);

				if (ret != 0) {

					m_path.AddArc((float)arcx, (float)arcy, (float)arcWidth, (float)arcHeight, (float)arcStartAngle, (float)arcSweepAngle);

				}
				// GetLastPoint is the arc's end (the second tangent point) or, without a fillet,
				// the corner itself.
				P = m_path.GetLastPoint();
			}
			phase++;
		}



	}




	/// <summary>
	/// Draws text into BB; Near alignment adds a 5-unit indent. When globalscale is not 1, BB is
	/// passed through the current transform and the transform is swapped for iscratch.initialmat.
	/// The text is thus placed where the current transform would put BB but is drawn under
	/// initialmat. The saved transform is put back afterwards. Exceptions from DrawString are
	/// swallowed, so that restore still runs.
	/// </summary>
	static void drawstringinrect(string txt, Font font, Color color, RectangleF BB, StringFormat sf) {

		if (sf.Alignment == StringAlignment.Near) {//left
			BB.X += 5;
		}
		Matrix myMatrix = new Matrix();




		if (iscratch.globalscale != 1.0f) {
			myMatrix = ge.Graphics.Transform;
			ge.Graphics.Transform = iscratch.initialmat;
			myMatrix.Transform(ref BB);
		}
		try {
			ge.Graphics.DrawString(txt, font, color, BB, sf);

		} catch (Exception) {
		}
		if (iscratch.globalscale != 1.0f) {
			ge.Graphics.Transform = myMatrix;
		}
	}

	/// <summary>
	/// Fills m_path with the alternate rule and/or outlines it. Outlining first appends the closing
	/// edge from the last addpart position to the first, which addpart never emits itself.
	/// </summary>
	static void closefigure(bool fill, bool draw, uint fillcolor, uint drawcolor) {
		if (fill) {
			m_path.FillMode = FillMode.Alternate;
			ge.Graphics.FillPath(Color.FromArgb((int)fillcolor), m_path);
		}
		if (draw) {
			m_path.AddLine((float)LASTX, (float)LASTY, (float)FIRSTX, (float)FIRSTY);
			ge.Graphics.DrawPath(Color.FromArgb((int)drawcolor), m_path);
		}
	}



	/// <summary>
	/// Splits a packed colour with red in the lowest byte, then green, then blue, and alpha in the
	/// top byte. For example, 0xff000000 gives a=255 and r=g=b=0. Callers treat a=0 as fully
	/// opaque.
	/// </summary>
	static void colexplode(uint col, ref byte a, ref byte r, ref byte g, ref byte b) {
		r = (byte)col;
		g = (byte)((col >> 8));
		b = (byte)((col >> 16));
		a = (byte)((col >> 24));
	}

	/// <summary>
	/// Depth of value blocks nested under pos through valuesblock, where -1 marks an empty slot.
	/// The result is 0 when no slot holds a block; if A holds B and B holds C, A gets 2. The
	/// recursion expects the slots to form a tree.
	/// </summary>
	static uint computemaxdeepvalue(uint pos, ref List<iscratch._iSi> iSis) {
		uint max = 0;
		for (int i = 0; i < iSis[(int)pos].valuesblock.Count; i++) {
			int v = iSis[(int)pos].valuesblock[i];
			if (v == -1) continue;
			uint p = 1 + computemaxdeepvalue((uint)v, ref iSis);
			max = System.Math.Max(max, p);
		}
		return max;
	}


	/// <summary>
	/// Height of the chain that starts at pos and follows after until -1, adding each block's cy
	/// less 18. For example, blocks with cy 98 and 73 give 80 + 55 = 135.
	/// </summary>
	static uint computeheight(uint pos, List<iscratch._iSi> iSis) {
		uint clg = 0;
		for (int current = (int)pos; current != -1; current = iSis[current].after) {
			clg += iSis[current].cy - 18;
		}

		return clg;
	}





	/// <summary>
	/// Lays out and optionally paints one block. The name is parsed into units, each unit is
	/// measured, an outline for type is traced, then the units are placed left to right. calconly
	/// != 0 computes sizes and positions without painting. Only palette == 0 writes layout back
	/// into iSis (the block's area offsets and nested blocks' positions). Results go out in
	/// getcx/getcy (size), getarea2y/getarea3y (absolute tops of inner areas) and getiSu
	/// (positioned units).
	/// </summary>
	public static void drawblock(int palette, int calconly, int type, string name, int x1, int y1, uint pencolor, uint fillcolor, uint textcolor, float lineweight, ref uint getcx, ref uint getcy, ref List<iscratch._iSu> getiSu, uint curpos, ref List<iscratch._iSi> iSis, ref int getarea2y, ref int getarea3y) {

		// Extra height for nested value blocks: 10 for the first nested block, plus 10 per nesting
		// level found under each one. Example: one nested block that itself holds one gives 10 +
		// 10 = 20, so mycy becomes 100.
		uint pluscy = 0;


		List<iscratch._iSu> iSu = new List<iscratch._iSu>();
		// Fonts are built at 32 × globalscale, and measurestring divides the result back, so all
		// widths here are unscaled layout units.
		Font font = new Font("Arial", 32 * iscratch.globalscale);



		iscratch.iS_parseblockname(name, ref iSu);
		int ii;


		uint width = 0;

		int height_2 = 0;
		int width_2 = 0;
		for (ii = 0; ii < iSu.Count; ii++) {
			// String units are exactly as wide as their measured text.
			if (iSu[ii].type == iscratch.su.String) {
				SizeF msize = measurestring(iSu[ii].str, font);
				iscratch._iSu setsu = iSu[ii];
				setsu.width = (uint)msize.Width;
				iSu[ii] = setsu;
				width += iSu[ii].width;
			} else if (iSu[ii].type == iscratch.su.Bvalue) {
				iscratch._iSu setsu = iSu[ii];
				setsu.width = 70;
				setsu.height = 50;
				iSu[ii] = setsu;
				// The guard checks values.Count but reads valuesblock, so valuesblock is expected
				// to be at least as long as values.
				if (ii < iSis[(int)curpos].values.Count) {
					int valc = iSis[(int)curpos].valuesblock[ii];
					if (valc != -1) {
						iscratch._iSu setsu2 = iSu[ii];
						setsu2.width += iSis[valc].cx - 70;
						iSu[ii] = setsu2;
						if (pluscy == 0) pluscy += 10;
						pluscy += computemaxdeepvalue((uint)valc, ref iSis) * 10;
					}

				}
				width += iSu[ii].width;

			} else if (iSu[ii].type == iscratch.su.Value) {
				iscratch._iSu setsu = iSu[ii];
				setsu.width = 70;
				setsu.height = 50;
				iSu[ii] = setsu;
				if (ii < iSis[(int)curpos].values.Count) {
					int valc = iSis[(int)curpos].valuesblock[ii];
					if (valc != -1) {
						iscratch._iSu setsu2 = iSu[ii];
						setsu2.width += iSis[valc].cx - 30;
						iSu[ii] = setsu2;
						if (pluscy == 0) pluscy += 10;
						pluscy += computemaxdeepvalue((uint)valc, ref iSis) * 10;
					} else {
						if (iSu[ii].options.Length > 0) {
							string txt = iSis[(int)curpos].values[ii];
							uint bounds = (uint)(measurestring(txt, font).Width);
							iscratch._iSu setsu2 = iSu[ii];
							setsu2.width += bounds;
							iSu[ii] = setsu2;
						} else {
							string txt = iSis[(int)curpos].values[ii];
							uint bounds = (uint)(measurestring(txt, font).Width);
							iscratch._iSu setsu2 = iSu[ii];
							setsu2.width += bounds;
							iSu[ii] = setsu2;
						}

					}

				}
				width += iSu[ii].width;

			} else {
				width += iSu[ii].width;
			}
		}
		byte a1 = 0;
		byte r1 = 0;
		byte g1 = 0;
		byte b1 = 0;
		colexplode(textcolor, ref a1, ref r1, ref g1, ref b1);
		// Alpha 0 is taken as fully opaque, so colours packed without an alpha byte still show.
		if (a1 == 0) a1 = 255;

		byte a0 = 0;
		byte r0 = 0;
		byte g0 = 0;
		byte b0 = 0;
		colexplode(pencolor, ref a0, ref r0, ref g0, ref b0);
		if (a0 == 0) a0 = 255;
		byte a2 = 0;
		byte r2 = 0;
		byte g2 = 0;
		byte b2 = 0;
		colexplode(fillcolor, ref a2, ref r2, ref g2, ref b2);
		if (a2 == 0) a2 = 255;

		Pen pen = new Pen(Color.FromArgb((int)a0, (int)r0, (int)g0, (int)b0), lineweight);
		// Each block starts a fresh path, and the first addpart call below re-seeds the static
		// window.
		m_path = new GraphicsPath();
		Brush fbrush = Brushes.GetSolidBrush(Color.FromArgb((int)a2, (int)r2, (int)g2, (int)b2));



		// This local P hides the static field. Here it only carries the y of the text line, which
		// each type branch sets.
		PointF P = new PointF(0, 0);
		// Base size is the total unit width plus 20, and 80 tall plus room for nested values.
		int mycx = (int)width + 20;

		getcx = (uint)mycx;
		uint mycy = 80 + pluscy;
		// Type 3 is a rounded rectangle, 10 narrower and 60 tall plus nested room, reported 20
		// taller. The outline starts halfway down the left edge, so the closing segment falls on a
		// straight side and all four corners get fillets.
		if (type == 3) {
			mycx -= 10;
			getcx = (uint)mycx;
			mycy = 60 + pluscy;
			getcy = mycy + 20;

			int nxcx = mycx;
			int nxcy = (int)mycy;

			addpart(1, 0, 0, x1, y1 + nxcy / 2.0);
			addpart(0, 0, 0, 0, -nxcy / 2.0);
			addpart(0, 0, 0, nxcx, 0);
			addpart(0, 0, 0, 0, nxcy);
			addpart(0, 0, 0, -nxcx, 0);
			addpart(0, 0, 0, 0, -nxcy / 2.0);
			addpart(0, 0, 0, 0, -nxcy / 2.0);


			P.Y = (float)y1;

		} else if (type == 4) {
			mycx += 30;
			getcx = (uint)mycx;
			mycy = 60 + pluscy;
			getcy = mycy + 20;

			line1x1 = x1;
			line1y1 = y1 + ((float)mycy) / 2.0f;

			line1x2 = x1 + ((float)mycy) / (2.0f);
			line1y2 = y1;

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();
			line1x1 = P.X;
			line1y1 = P.Y;

			line1x2 = line1x1 + (float)(mycx) - (float)(mycy);
			line1y2 = line1y1;

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();
			line1x1 = P.X;
			line1y1 = P.Y;

			line1x2 = line1x1 + ((float)mycy) / (2.0f);
			line1y2 = line1y1 + ((float)mycy) / (2.0f);

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();
			line1x1 = P.X;
			line1y1 = P.Y;

			line1x2 = line1x1 - ((float)mycy) / (2.0f);
			line1y2 = line1y1 + ((float)mycy) / (2.0f);

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();
			line1x1 = P.X;
			line1y1 = P.Y;

			line1x2 = line1x1 - ((float)mycx) + ((float)mycy);
			line1y2 = line1y1;

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();
			line1x1 = P.X;
			line1y1 = P.Y;


			line1x2 = line1x1 - ((float)mycy) / (2.0f);
			line1y2 = line1y1 - ((float)mycy) / (2.0f);

			m_path.AddLine((float)line1x1, (float)line1y1, (float)line1x2, (float)line1y2);
			P = m_path.GetLastPoint();

			x1 += 20;
			P.Y = (float)y1;


		} else if (type == 2) {
			getcy = mycy + 15;
			getcx = (uint)(mycx + 30 + 35);
			int nxcx = mycx;
			int nxcy = (int)mycy;
			addpart(1, 0, 0, x1, y1 + ((double)nxcy) / 2.0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);

			addpart(0, 0, 0, nxcx - 35 - 30, 0);
			addpart(0, 0, 0, 0, nxcy);
			addpart(0, 0, 0, -(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			P.Y = (float)y1;

		} else if (type == 5) {
			getcx = (uint)(mycx + 30 + 35);
			if (palette == 0) {

				iscratch._iSi pppc = iSis[(int)curpos];
				pppc.area2y = (int)mycy;
				iSis[(int)curpos] = pppc;

			}
			uint maxarea2 = 0;
			int ar2t = iSis[(int)curpos].after2;
			if (ar2t != -1) {


				if (palette == 0) {
					iscratch._iSi pppc = iSis[(int)curpos];
					pppc.area2x = 30;

					iSis[(int)curpos] = pppc;
				}
				maxarea2 = computeheight((uint)iSis[(int)curpos].after2, iSis);
				// Total height is two arms, 15 for the bottom tab, and the inner area. For
				// example, mycy 80 with chained blocks summing to 135 gives 310.
				getcy = mycy * 2 + 15 + maxarea2;
			} else {
				getcy = mycy * 2 + 15 + 50;
			}
			int nxcx = mycx;
			float nxcy = (float)mycy;
			addpart(1, 0, 0, (float)x1, y1 + ((double)nxcy) / 2.0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);

			addpart(0, 0, 0, (float)(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);
			addpart(0, 0, 0, -(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);
			getarea2y = (int)(nxcy) + y1;
			if (ar2t == -1) {
				addpart(0, 0, 0, 0, 50);
			} else {
				addpart(0, 0, 0, 0, (float)(maxarea2));
			}

			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);
			addpart(0, 0, 0, (float)(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);
			addpart(0, 0, 0, -(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			P.Y = (float)y1;


		} else if (type == 7 || type == 8) {
			getcx = (uint)(mycx + 30 + 35);
			if (palette == 0) {
				iscratch._iSi pppc = iSis[(int)curpos];
				pppc.area2y = (int)mycy;

				iSis[(int)curpos] = pppc;
			}
			uint maxarea2 = 0;
			int ar2t = iSis[(int)curpos].after2;
			if (ar2t != -1) {
				if (palette == 0) {
					iscratch._iSi pppc29 = iSis[(int)curpos];
					pppc29.area2x = 30;
					iSis[(int)curpos] = pppc29;
				}
				maxarea2 = computeheight((uint)iSis[(int)curpos].after2, iSis);
				getcy = mycy * 2 + 15 + maxarea2;
			} else {
				maxarea2 = 50;
				getcy = mycy * 2 + 15 + 50;
			}
			int nxcx = mycx;
			float nxcy = (float)mycy;
			addpart(1, 0, 0, (float)x1, y1 + ((double)nxcy) / 2.0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);

			addpart(0, 0, 0, (float)(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);
			addpart(0, 0, 0, -(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);
			height_2 = (int)(nxcy + y1 + maxarea2);
			width_2 = x1 + nxcx - 12;
			getarea2y = (int)(nxcy) + y1;
			addpart(0, 0, 0, 0, (float)(maxarea2));
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);
			addpart(0, 0, 0, (float)(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);

			if (type == 7) {
				addpart(0, 0, 0, -nxcx - 60, 0);
				addpart(0, 0, 0, 0, -(nxcy) / 2);

			} else {

				addpart(0, 0, 0, -(nxcx - 35 - 30), 0);
				addpart(0, 0, 0, -15, 15);
				addpart(0, 0, 0, -35, 0);
				addpart(0, 0, 0, -15, -15);
				addpart(0, 0, 0, -60, 0);

				addpart(0, 0, 0, 0, -(nxcy) / 2);

			}
			P.Y = (float)y1;


		} else if (type == 6) {
			getcx = (uint)(mycx + 30 + 35);
			if (palette == 0) {
				iscratch._iSi pppc = iSis[(int)curpos];
				pppc.area2y = (int)mycy;
				iSis[(int)curpos] = pppc;

			}
			uint maxarea2 = 0;
			uint maxarea3 = 0;
			int ar2t = iSis[(int)curpos].after2;
			int ar3t = iSis[(int)curpos].after3;
			if (ar2t != -1) {
				if (palette == 0) {
					iscratch._iSi pppc = iSis[(int)curpos];
					pppc.area2x = 30;
					iSis[(int)curpos] = pppc;
				}
				maxarea2 = computeheight((uint)iSis[(int)curpos].after2, iSis);
			} else {
				maxarea2 = 50;
			}

			if (palette == 0) {
				iscratch._iSi pppc = iSis[(int)curpos];
				pppc.area3y = (int)(2 * mycy + maxarea2);
				iSis[(int)curpos] = pppc;
			}
			if (ar3t != -1) {
				if (palette == 0) {
					iscratch._iSi pppc = iSis[(int)curpos];
					pppc.area3x = 30;
					iSis[(int)curpos] = pppc;
				}
				maxarea3 = computeheight((uint)iSis[(int)curpos].after3, iSis);
			} else {
				maxarea3 = 50;
			}
			getcy = mycy * 3 + 15 + maxarea2 + maxarea3;
			int nxcx = mycx;
			float nxcy = (float)mycy;

			addpart(1, 0, 0, (float)x1, y1 + ((double)nxcy) / 2.0);
			addpart(0, 0, 0, 0, -((double)nxcy) / 2.0);
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);

			addpart(0, 0, 0, (float)(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);

			addpart(0, 0, 0, -(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);



			getarea2y = (int)(nxcy) + y1;

			addpart(0, 0, 0, 0, (float)(maxarea2));
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);
			addpart(0, 0, 0, (float)(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);

			addpart(0, 0, 0, -(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);

			// For type 6, String2 units go at the left edge of the middle arm's top.
			height_2 = (int)(nxcy + y1 + maxarea2);
			width_2 = x1;
			getarea3y = (int)(nxcy * 2 + y1 + maxarea2);

			addpart(0, 0, 0, -60, 0);
			addpart(0, 0, 0, 0, (float)(maxarea3));
			addpart(0, 0, 0, 60, 0);
			addpart(0, 0, 0, 15, 15);
			addpart(0, 0, 0, 35, 0);
			addpart(0, 0, 0, 15, -15);
			addpart(0, 0, 0, (float)(nxcx - 35 - 30 - 30), 0);
			addpart(0, 0, 0, 0, nxcy);

			addpart(0, 0, 0, -(nxcx - 35 - 30), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);

			addpart(0, 0, 0, 0, -(nxcy) / 2);
			P.Y = (float)y1;


		} else if (type == 1) {

			getcy = mycy + 15 + 40;
			int nxcx = mycx;
			int nxcy = (int)mycy;

			addpart(1, 0, 0, x1, y1 + 40 + ((float)nxcy) / 2.0f);
			addpart(0, 0, 0, 0, -((float)nxcy) / 2.0f);
			addpart(0, 0, 1, 180, 0);



			RectangleF arcRect = new RectangleF();

			arcRect.X = x1;
			arcRect.Y = y1;
			arcRect.Width = 180;
			arcRect.Height = 120;
			m_path.AddArc(arcRect, 200, 140);


			addpart(0, 1, 0, nxcx - 180, 0);
			addpart(0, 0, 0, 0, (nxcy));

			addpart(0, 0, 0, -(nxcx - 35 - 30 - 60), 0);
			addpart(0, 0, 0, -15, 15);
			addpart(0, 0, 0, -35, 0);
			addpart(0, 0, 0, -15, -15);
			addpart(0, 0, 0, -60, 0);


			addpart(0, 0, 0, 0, -((float)nxcy) / 2);

			P.Y = y1 + 40;


		}



		// Painting needs calconly == 0 and, like Update's countdown, waits until 1000 ms after
		// talsaromain.openscratchtime. Closing the figure draws the last segment that addpart left
		// pending.
		if (calconly == 0) {

			m_path.CloseFigure();
			m_path.FillMode = FillMode.Alternate;
			if (System.Environment.TickCount - talsaromain.openscratchtime > 1000) {
				ge.Graphics.FillPath(fbrush, m_path);
				ge.Graphics.DrawPath(pen, m_path);
			}
		}
		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		sf.LineAlignment = StringAlignment.Center;
		Brush fbrushtext = Brushes.GetSolidBrush(Color.FromArgb((int)a1, (int)r1, (int)g1, (int)b1));
		if ((type == 2) || (type == 5) || (type == 6) || (type == 8)) {
			P.Y += 7;
		}
		// Second pass: x1 advances by each unit's width, so units sit left to right at the widths
		// measured above.
		for (ii = 0; ii < iSu.Count; ii++) {
			if (iSu[ii].type == iscratch.su.Bvalue) {

				uint cx = iSu[ii].width;
				// An empty Bvalue slot is drawn as a hexagon. pcx is each slanted end and gcx the
				// flat top and bottom. A width of 70 gives pcx 24 and gcx 19 after truncation,
				// spanning 67.
				uint pcx = (uint)((float)cx * 0.357);
				uint gcx = (uint)((float)cx * 0.2857);
				uint cy = iSu[ii].height;
				iscratch._iSu psu = iSu[ii];
				// psu.x is the centre of the hexagon's flat part; psu.y is half the slot height
				// below y1 + 10.
				psu.x = (uint)x1 + 10 + gcx / 2 + pcx;
				psu.y = (uint)y1 + 10 + cy / 2;
				iSu[ii] = psu;

				float rx = x1 + 5;
				float ry = y1;
				// ry is the slot's top. Type 4 lifts it by 5, type 3 lowers it by 5, and types 2,
				// 1, 5, 6 and 8 lower it by 10.
				if (type == 4) {
					ry -= 5;
				}
				if (type == 3) {
					ry += 5;
				}
				if ((type == 2) || (type == 1) || (type == 5) || (type == 6) || (type == 8)) {
					ry += 10;
				}
				// Only an empty slot gets the hexagon, filled with the block's pen colour and
				// outlined in black.
				if ((ii >= iSis[(int)curpos].values.Count) || (iSis[(int)curpos].valuesblock[ii] == -1)) {
					RendaVel.Runtime.Drawing.Pen cpen = new RendaVel.Runtime.Drawing.Pen(RendaVel.Runtime.Drawing.Color.FromArgb(255, (0), (0), (0)), 1.0f);
					RendaVel.Runtime.Drawing.Brush cbrush = RendaVel.Runtime.Drawing.Brushes.GetSolidBrush(RendaVel.Runtime.Drawing.Color.FromArgb((int)a0, (int)r0, (int)g0, (int)b0));

					m_path = new GraphicsPath();
					m_path.AddLine(x1 + 10, ry + 10 + cy / 2, x1 + 10 + pcx, ry + 10);
					m_path.AddLine(x1 + 10 + pcx, ry + 10, x1 + 10 + gcx + pcx, ry + 10);
					m_path.AddLine(x1 + 10 + gcx + pcx, ry + 10, x1 + 10 + gcx + pcx * 2, ry + 10 + cy / 2);
					m_path.AddLine(x1 + 10 + gcx + pcx * 2, ry + 10 + cy / 2, x1 + 10 + gcx + pcx, ry + 10 + cy);
					m_path.AddLine(x1 + 10 + gcx + pcx, ry + 10 + cy, x1 + 10 + pcx, ry + 10 + cy);
					m_path.AddLine(x1 + 10 + pcx, ry + 10 + cy, x1 + 10, ry + 10 + cy / 2);



					m_path.CloseFigure();
					if (calconly == 0) {
						m_path.FillMode = FillMode.Alternate;

						ge.Graphics.FillPath(cbrush, m_path);
						ge.Graphics.DrawPath(cpen, m_path);
					}
				}

				// A nested block's stored position uses ry after a further shift (10, or 11 for
				// type 4), not the hexagon's top.
				if ((type == 2) || (type == 1) || (type == 5) || (type == 6) || (type == 8)) {
					ry += 10;
				}
				if (type == 4) {
					ry += 11;
				}
				if (ii < iSis[(int)curpos].values.Count) {
					int valc = iSis[(int)curpos].valuesblock[ii];
					if (valc != -1) {
						if (palette == 0) {
							iscratch._iSi pppc = iSis[valc];
							pppc.x = (int)rx;
							pppc.y = (int)ry;
							iSis[valc] = pppc;
						}
					}

				}
				x1 += (int)iSu[ii].width;
			} else if (iSu[ii].type == iscratch.su.Value) {
				// Value slots use a black outline and white fill.
				RendaVel.Runtime.Drawing.Pen cpen = new RendaVel.Runtime.Drawing.Pen(RendaVel.Runtime.Drawing.Color.FromArgb(255, (0), (0), (0)), 1.0f);
				RendaVel.Runtime.Drawing.Brush cbrush = RendaVel.Runtime.Drawing.Brushes.GetSolidBrush(RendaVel.Runtime.Drawing.Color.FromArgb(255, (255), (255), (255)));

				m_path = new GraphicsPath();
				uint cx = iSu[ii].width;
				uint cy = iSu[ii].height;
				iscratch._iSu psu = iSu[ii];
				// psu.x and psu.y are x1 - 20 and y1 - 10 plus half the slot size. The edit fields
				// hold the slot's rectangle, 35 lower for type 1.
				psu.x = (uint)x1 - 20 + cx / 2;
				psu.y = (uint)y1 - 10 + cy / 2;

				float rx = x1 + 5;
				float ry = y1;
				if (type == 4) {
					ry += 5;
				}
				if (type == 3) {
					ry += 5;
				}
				if ((type == 2) || (type == 1) || (type == 5) || (type == 6) || (type == 8)) {
					ry += 20;
				}
				psu.editx = (int)rx;
				psu.edity = (int)ry + (type == 1 ? 35 : 0);
				psu.editcx = cx;
				psu.editcy = cy;
				iSu[ii] = psu;

				// Only an empty slot gets a shape: a rounded rectangle with corner radius 18 when
				// there are no options, or a plain rectangle (35 lower for type 1) when there are.
				// Only the rounded shape is filled.
				if ((ii >= iSis[(int)curpos].values.Count) || (iSis[(int)curpos].valuesblock[ii] == -1)) {
					if (iSu[ii].options.Length == 0) {
						float radiuss = 18;
						m_path.AddLine(rx + radiuss, ry, rx + (float)(cx) - radiuss * 2, ry);
						m_path.AddArc(rx + (float)(cx) - radiuss * 2, ry, radiuss * 2, radiuss * 2, 270, 90);
						m_path.AddLine(rx + (float)(cx), ry + radiuss, rx + (float)(cx), ry + (float)(cy) - radiuss * 2);
						m_path.AddArc(rx + (float)(cx) - radiuss * 2, ry + (float)(cy) - radiuss * 2, radiuss * 2, radiuss * 2, 0, 90);
						m_path.AddLine(rx + (float)(cx) - radiuss * 2, ry + (float)(cy), rx + radiuss, ry + (float)(cy));
						m_path.AddArc(rx, ry + (float)(cy) - radiuss * 2, radiuss * 2, radiuss * 2, 90, 90);
						m_path.AddLine(rx, ry + (float)(cy) - radiuss * 2, rx, ry + radiuss);

						m_path.AddArc(rx, ry, radiuss * 2, radiuss * 2, 180, 90);
					} else {
						RectangleF rect = new RectangleF(rx, ry + (type == 1 ? 35 : 0), (float)cx, (float)cy);
						m_path.AddRectangle(rect);
					}
				}

				m_path.CloseFigure();
				if (calconly == 0) {
					if (iSu[ii].options.Length == 0) {
						m_path.FillMode = FillMode.Alternate;
						ge.Graphics.FillPath(cbrush, m_path);
					}
					ge.Graphics.DrawPath(cpen, m_path);
				}


				if (ii < iSis[(int)curpos].values.Count) {
					int valc = iSis[(int)curpos].valuesblock[ii];
					if (valc != -1) {
						if (palette == 0) {
							iscratch._iSi pppc = iSis[valc];
							pppc.x = (int)rx;
							pppc.y = (int)ry;
							iSis[valc] = pppc;
						}
					} else {
						// An empty slot shows its stored text, centred, in white with options and
						// black without. The rectangle is moved up 8 and made 4 taller before
						// drawing. sf is left Near for the following units.
						string txt = iSis[(int)curpos].values[ii];
						if (txt.Length > 0) {
							RectangleF rect = new RectangleF((float)rx, (float)ry + 2 + (type == 1 ? 35 : 0), (float)cx, (float)cy);



							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Center;
							Brush fbr = Brushes.GetSolidBrush(iSu[ii].options.Length > 0 ? Color.FromArgb(255, (255), (255), (255)) : Color.FromArgb(255, (0), (0), (0)));
							if (calconly == 0) {

								rect.Y -= 8;
								rect.Height += 4;
								drawstringinrect(txt, font, Color.FromArgb(255, (iSu[ii].options.Length > 0 ? 255 : 0), (iSu[ii].options.Length > 0 ? 255 : 0), (iSu[ii].options.Length > 0 ? 255 : 0)), rect, sf);
									
							}
							sf.Alignment = StringAlignment.Near;
						}
					}
				}
				x1 += (int)iSu[ii].width;
			} else if (iSu[ii].type == iscratch.su.String) {
				// String units sit at the current x1 and the text line P.Y. The rectangle is the
				// full block size, so with Center line alignment the text is vertically centred in
				// a box mycy tall that starts at P.Y.
				iscratch._iSu psu = iSu[ii];
				psu.x = (uint)x1;
				psu.y = (uint)P.Y;
				iSu[ii] = psu;

				RectangleF rect = new RectangleF((float)x1, (float)P.Y, (float)mycx, (float)mycy);
				sf.Alignment = StringAlignment.Near;
				if (calconly == 0) {
					drawstringinrect(iSu[ii].str, font, Color.FromArgb(255, (int)r1, (int)g1, (int)b1), rect, sf);


				}
				x1 += (int)iSu[ii].width;
			} else if (iSu[ii].type == iscratch.su.String2) {
				iscratch._iSu psu = iSu[ii];
				psu.x = (uint)width_2;
				psu.y = (uint)height_2;
				iSu[ii] = psu;

				RectangleF rect = new RectangleF((float)width_2, (float)height_2, (float)mycx, (float)mycy);
				sf.Alignment = StringAlignment.Near;
				sf.LineAlignment = StringAlignment.Center;
				if (calconly == 0) {
					drawstringinrect(iSu[ii].str, font, Color.FromArgb(255, (int)r1, (int)g1, (int)b1), rect, sf);


				}
				x1 += (int)iSu[ii].width;
			}
		}


		// The measured and positioned units are handed back to the caller.
		getiSu = iSu;
	}

	/// <summary>
	/// Draws a line using a colour packed as colexplode expects; alpha 0 counts as opaque.
	/// </summary>
	public static void line(int x1, int y1, int x2, int y2, UInt32 pencolor, float lineweight) {
		byte a0 = 0;
		byte r0 = 0;
		byte g0 = 0;
		byte b0 = 0;
		colexplode(pencolor, ref a0, ref r0, ref g0, ref b0);
		if (a0 == 0) a0 = 255;

		Pen pen = new Pen(Color.FromArgb((int)a0, (int)r0, (int)g0, (int)b0), lineweight);
		ge.Graphics.DrawLine(pen, (float)x1, (float)y1, (float)x2, (float)y2);
	}

	/// <summary>
	/// Fills an axis-aligned rectangle, handling the colour the same way as line.
	/// </summary>
	public static void fill(int x, int y, UInt32 cx, UInt32 cy, UInt32 col) {
		byte a0 = 0;
		byte r0 = 0;
		byte g0 = 0;
		byte b0 = 0;
		colexplode(col, ref a0, ref r0, ref g0, ref b0);
		if (a0 == 0) a0 = 255;



		ge.Graphics.FillRectangle(Color.FromArgb((int)a0, (int)r0, (int)g0, (int)b0), (float)x, (float)y, (float)cx, (float)cy);

	}

	/// <summary>
	/// Measures at the scaled font size, then divides by globalscale to return layout units. For
	/// example, globalscale 2 and a measured width of 200 return 100.
	/// </summary>
	static SizeF measurestring(string txt, Font font) {


		SizeF outs = ((IGraphics)ge.Graphics).MeasureString(txt, font);
		outs.Width /= iscratch.globalscale;
		outs.Height /= iscratch.globalscale;
		return outs;
	}

	/// <summary>
	/// Draws a category label: the name centred in a box that starts 50 right of x, as wide as the
	/// text and 80 tall, plus a 25-unit dot in the category colour at (x+16, y+30). rx/ry return
	/// the box centre, rcx/rcy the text size, cx the text width and cy the fixed 80. The colour's
	/// alpha byte is ignored, so the dot is always opaque.
	/// </summary>
	public static void rendercatname(int x, int y, string name, UInt32 color, ref int rx, ref int ry, ref uint rcx, ref uint rcy, ref uint cx, ref uint cy, int curcat) {
		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		sf.LineAlignment = StringAlignment.Center;
		Font font = new Font("Arial", 20 * iscratch.globalscale);
		RectangleF rect = new RectangleF();
		SizeF size2 = measurestring(name, font);
		rcx = (uint)size2.Width;
		rcy = (uint)size2.Height;
		cx = (uint)size2.Width;
		rect.Width = size2.Width;
		rect.Height = 80;
		cy = 80;
		rect.X = x + 50;
		rect.Y = y;

		byte a0 = 0;
		byte r0 = 0;
		byte g0 = 0;
		byte b0 = 0;
		colexplode(color, ref a0, ref r0, ref g0, ref b0);
		rx = (int)(rect.X + rect.Width / 2.0f);
		ry = (int)(rect.Y + rect.Height / 2.0f);


		drawstringinrect(name, font, Color.Black, rect, sf);
		m_path = new GraphicsPath();
		m_path.AddEllipse(x + 16, y + 40 - 10, 25, 25);
		m_path.FillMode = FillMode.Alternate;
		ge.Graphics.FillPath(Color.FromArgb(255, r0, g0, b0), m_path);



	}


	/// <summary>
	/// Draws a button as a rectangle whose corners addpart rounds with fillets of 20 (smaller on
	/// short sides). closefigure fills it with fillcolor, adds the closing edge and outlines it
	/// with pencolor. The text is then centred in the button's rectangle.
	/// </summary>
	public static void drawbutton(int x, int y, uint cx, uint cy, string txt) {

		m_path = new GraphicsPath();
		addpart(1, 0, 0, x, y + (double)(cy / 2));
		addpart(0, 0, 0, 0, -((double)cy / 2.0));
		addpart(0, 0, 0, (int)cx, 0);
		addpart(0, 0, 0, 0, (int)cy);
		addpart(0, 0, 0, -((double)cx), 0);
		addpart(0, 0, 0, 0, -((double)cy / 2.0));

		uint pencolor = 0xff000000;
		byte a0 = 0;
		byte r0 = 0;
		byte g0 = 0;
		byte b0 = 0;
		colexplode(pencolor, ref a0, ref r0, ref g0, ref b0);
		if (a0 == 0) a0 = 255;


		uint fillcolor = 0xfffffbf7;
		byte a2 = 0;
		byte r2 = 0;
		byte g2 = 0;
		byte b2 = 0;
		colexplode(fillcolor, ref a2, ref r2, ref g2, ref b2);
		if (a2 == 0) a2 = 255;

		closefigure(true, true, fillcolor, pencolor);

		RectangleF rect = new RectangleF((float)x, (float)y, (float)cx, (float)cy);
		StringFormat sf = new StringFormat();
		sf.Alignment = StringAlignment.Center;
		sf.LineAlignment = StringAlignment.Center;
		Font font = new Font("Arial", 20 * iscratch.globalscale);

		drawstringinrect((txt), font, Color.Black, rect, sf);

	}

	/// <summary>
	/// Registers Paint_onPaint with the paint component and gives iS empty block and variable
	/// lists. Without the component it returns early, initialized stays false, and draw never
	/// renders.
	/// </summary>
	void Start() {
		RendaVelDrawingPaint paint = Paint;
		if (paint == null) return;

		paint.onPaint.AddListener(Paint_onPaint);

		iS._iSis = new List<iscratch._iSi>();
		iS._iVis = new List<iscratch._iVi>();

		initialized = true;
	}


	/// <summary>
	/// Two thirds of v in integer arithmetic; for example, 900 gives 600. draw uses it as the
	/// palette width and as the x where the program area starts.
	/// </summary>
	public static int palw(int v) {
		return v * 2 / 3;
	}

	/// <summary>
	/// Builds a new list with the same elements in the same order, so adding to or removing from
	/// either list leaves the other alone. Strings are shared, which no caller can alter.
	/// </summary>
	public static List<int> clonelist(List<int> original) {
		List<int> outlist = new List<int>();
		int n = original.Count;
		for (int i = 0; i < n; i++) {
			outlist.Add(original[i]);
		}
		return outlist;
	}
	public static List<double> clonelist(List<double> original) {
		List<double> outlist = new List<double>();
		int n = original.Count;
		for (int i = 0; i < n; i++) {
			outlist.Add(original[i]);
		}
		return outlist;
	}
	public static List<string> clonelist(List<string> original) {
		List<string> outlist = new List<string>();
		int n = original.Count;
		for (int i = 0; i < n; i++) {
			outlist.Add(original[i]);
		}
		return outlist;
	}


	/// <summary>
	/// Snapshot of a program. It starts from I, then gives the result new _iVis and _iSis lists,
	/// and gives each block entry fresh copies of its values, valuesblock, pcvalues, isnum and
	/// varindex lists. Splicing preview blocks into one copy and editing their slot lists then
	/// leaves the other copy's lists untouched. _iVi entries are added as they are.
	/// </summary>
	public static iscratch._iS duplicate(iscratch._iS I) {
		iscratch._iS O = new iscratch._iS();
		O = I;
		O._iVis = new List<iscratch._iVi>();

		for (int i = 0; i < I._iVis.Count; i++) {
			iscratch._iVi tw = I._iVis[i];
			O._iVis.Add(tw);
		}
		O._iSis = new List<iscratch._iSi>();
		for (int i = 0, n = I._iSis.Count; i < n; i++) {
			iscratch._iSi di = I._iSis[i];
			di.values = clonelist(di.values);
			di.valuesblock = clonelist(di.valuesblock);
			di.pcvalues = clonelist(di.pcvalues);
			di.isnum = clonelist(di.isnum);

			di.pcvalues = clonelist(di.pcvalues);
			di.varindex = clonelist(di.varindex);

			O._iSis.Add(di);
		}
		return O;
	}

	/// <summary>
	/// Sets preview = 1 on the block at pos and, recursively, on every block reachable through
	/// after, after2, after3 and non-empty valuesblock slots, so a whole stack with its nested
	/// values is marked. The recursion expects these links to form a tree.
	/// </summary>
	void propagetepreview(int pos) {
		iscratch._iSi chg = INTER.myiS._iSis[pos];
		chg.preview = 1;
		INTER.myiS._iSis[pos] = chg;

		if (INTER.myiS._iSis[pos].after != -1) {
			propagetepreview(INTER.myiS._iSis[pos].after);
		}
		if (INTER.myiS._iSis[pos].after2 != -1) {
			propagetepreview(INTER.myiS._iSis[pos].after2);
		}
		if (INTER.myiS._iSis[pos].after3 != -1) {
			propagetepreview(INTER.myiS._iSis[pos].after3);
		}
		for (int o = 0; o < INTER.myiS._iSis[pos].valuesblock.Count; o++) {
			if (INTER.myiS._iSis[pos].valuesblock[o] != -1) {
				propagetepreview(INTER.myiS._iSis[pos].valuesblock[o]);
			}
		}

	}


	/// <summary>
	/// Renders one editor frame in layers: the palette first when the pointer is elsewhere, then
	/// the program, then the palette again when the pointer is over it, then the block being
	/// dragged or moved, then the scrollbars. Any iscratch render call that returns non-zero adds a
	/// repaint request.
	/// </summary>
	protected void draw() {
		if (INTER == null) {
			return;
		}

		if (!initialized) {



			return;
		}
		int runing = INTER.myiS.runing;

		uint maxy = 0;
		uint palmaxy = 0;
		// The clip rectangle of this paint is the viewport. Its Right and Bottom size every area
		// below, and it is kept in screenrect.
		Rectangle clientRectangle = display.ge.ClipRectangle;

		screenrect = clientRectangle;
		if ((iseditor.overpalette == 0) && (runing == 0)) {
			if (0 != iscratch.iS_renderpalette(0, 0, iseditor.curcat, ref iscratch.iSis, 0, 0, (uint)palw(clientRectangle.Right), (uint)(((float)(clientRectangle.Bottom)) / (iseditor.palettescale)), iseditor.palettescale, ref iseditor.piPis, iseditor.curselectedpaletteitem, 1, ref iseditor.iUis, ref INTER.myiS, iseditor.forcepaletteupdate, ref palmaxy, iseditor.offsetscrollpalettey, 0)) {
				pleaseinvalidate++;
			}
		}

		int dop = 0;
		iscratch._iS oldINTERS = new iscratch._iS();

		// Drop preview from the palette: the program is rendered once, snapshotted, and a copy of
		// the palette block is appended at index oldn, marked as preview and linked to the landing
		// spot. dop records that the snapshot must be restored.
		if ((runing == 0) && (iseditor.dragingitem != -1)) {
			int oldn = INTER.myiS._iSis.Count;
			if (iseditor.possiblelandingvalueitem != -1) {
				uint ax = 0;
				uint ay = 0;

				iscratch.iS_render(0, 1, INTER.myiS, palw(clientRectangle.Right), 0, (uint)(clientRectangle.Right - palw(clientRectangle.Right)), (uint)clientRectangle.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref ax, ref ay, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);


				oldINTERS = duplicate(INTER.myiS);
				// The appended block's index equals the old count, so oldn is valid right after
				// Add.
				INTER.myiS._iSis.Add(iscratch.iSis[iseditor.dragingitem]);
				propagetepreview(oldn);
				iscratch._iSi ccgb = INTER.myiS._iSis[oldn];
				ccgb.valueof = iseditor.possiblelandingvalueitem;
				ccgb.posvalueof = iseditor.possiblelandingvaluepositem;
				ccgb.valueoflevel = INTER.myiS._iSis[iseditor.possiblelandingvalueitem].valueoflevel + 1;
				INTER.myiS._iSis[oldn] = ccgb;
				// Value landing: the block becomes the value in slot possiblelandingvaluepositem
				// of the target, one level deeper than the target.
				INTER.myiS._iSis[iseditor.possiblelandingvalueitem].valuesblock[iseditor.possiblelandingvaluepositem] = oldn;

				dop = 1;


			} else if ((iseditor.possiblelandingitem != -1) && (iseditor.possiblelandingitemarea >= 1) && (iseditor.possiblelandingitemarea <= 3)) {
				uint ax = 0;
				uint ay = 0;

				iscratch.iS_render(0, 1, INTER.myiS, palw(clientRectangle.Right), 0, (uint)(clientRectangle.Right - palw(clientRectangle.Right)), (uint)clientRectangle.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref ax, ref ay, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);

				oldINTERS = duplicate(INTER.myiS);
				INTER.myiS._iSis.Add(iscratch.iSis[iseditor.dragingitem]);
				propagetepreview(oldn);
				iscratch._iSi ccgb = INTER.myiS._iSis[oldn];
				ccgb.before = iseditor.possiblelandingbeforeitem;
				if (iseditor.possiblelandingitemarea == 1) {
					ccgb.beforearea = 1;
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					di.after = oldn;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = di;
				} else if (iseditor.possiblelandingitemarea == 2) {
					ccgb.beforearea = 2;
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					di.after2 = oldn;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = di;
				} else {
					ccgb.beforearea = 2;
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitem];
					di.after3 = oldn;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitem] = di;
				}
				INTER.myiS._iSis[oldn] = ccgb;


				dop = 1;

			}


		}

		// Move preview for a block already in the program. After a snapshot, the block is unlinked
		// from its current value slot or predecessor link, then linked at the landing spot, all on
		// the live program.
		if ((runing == 0) && (iseditor.movingitem != -1)) {
			uint moving = (uint)iseditor.movingitem;
			if (iseditor.possiblelandingvalueprogitem != -1) {
				uint ax = 0;
				uint ay = 0;

				iscratch.iS_render(0, 1, INTER.myiS, palw(clientRectangle.Right), 0, (uint)(clientRectangle.Right - palw(clientRectangle.Right)), (uint)clientRectangle.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref ax, ref ay, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);
				oldINTERS = duplicate(INTER.myiS);

				propagetepreview((int)moving);

				// The old slot is cleared only if the recorded position lies within that block's
				// valuesblock.
				if ((INTER.myiS._iSis[(int)moving].valueof != -1) && (INTER.myiS._iSis[INTER.myiS._iSis[(int)moving].valueof].valuesblock.Count > INTER.myiS._iSis[(int)moving].posvalueof)) {
					INTER.myiS._iSis[INTER.myiS._iSis[(int)moving].valueof].valuesblock[INTER.myiS._iSis[(int)moving].posvalueof] = -1;
				}


				iscratch._iSi ccgb = INTER.myiS._iSis[(int)moving];
				ccgb.valueof = iseditor.possiblelandingvalueprogitem;
				ccgb.posvalueof = iseditor.possiblelandingvaluepositem;
				ccgb.valueoflevel = INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem].valueoflevel + 1;
				INTER.myiS._iSis[(int)moving] = ccgb;


				iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem];

				di.valuesblock[iseditor.possiblelandingvaluepositem] = (int)moving;
				INTER.myiS._iSis[iseditor.possiblelandingvalueprogitem] = di;


				dop = 1;


			} else if ((iseditor.possiblelandingitemprog != -1) && (iseditor.possiblelandingitemarea >= 1) && (iseditor.possiblelandingitemarea <= 3)) {
				uint ax = 0;
				uint ay = 0;

				iscratch.iS_render(0, 1, INTER.myiS, palw(clientRectangle.Right), 0, (uint)(clientRectangle.Right - palw(clientRectangle.Right)), (uint)clientRectangle.Bottom, iseditor.progscale, 0, ref iseditor.piPis, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref ax, ref ay, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy);

				oldINTERS = duplicate(INTER.myiS);

				propagetepreview((int)moving);

				iscratch._iSi ccgb = INTER.myiS._iSis[(int)moving];
				// beforearea tells which link of the predecessor (after, after2 or after3) points
				// here, so the matching one is reset to -1.
				int previous = ccgb.before;
				if (previous != -1) {
					iscratch._iSi other = INTER.myiS._iSis[previous];
					if (ccgb.beforearea == 1) {
						other.after = -1;
					} else if (ccgb.beforearea == 2) {
						other.after2 = -1;
					} else {
						other.after3 = -1;
					}
					INTER.myiS._iSis[previous] = other;
				}

				ccgb.before = iseditor.possiblelandingbeforeitemprog;
				if (iseditor.possiblelandingitemarea == 1) {
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					di.after = (int)moving;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = di;
					ccgb.beforearea = 1;
				} else if (iseditor.possiblelandingitemarea == 2) {
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					di.after2 = (int)moving;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = di;
					ccgb.beforearea = 2;
				} else {
					iscratch._iSi di = INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog];
					di.after3 = (int)moving;
					INTER.myiS._iSis[iseditor.possiblelandingbeforeitemprog] = di;
					ccgb.beforearea = 3;
				}
				INTER.myiS._iSis[(int)moving] = ccgb;

				dop = 1;

			}

		}

		// Extents are reset so this frame's program render alone determines them.
		uint maxx = 0;
		maxy = 0;
		__maxx = 0;
		__maxy = 0;

		List<iscratch._iPi> swidget;
		// With a preview spliced in, the render receives a throwaway widget list instead of
		// iseditor.iPisP.
		if (dop != 0) {

			swidget = new List<iscratch._iPi>();
		} else {
			swidget = iseditor.iPisP;
		}
		if (0 != iscratch.iS_render(0, 0, INTER.myiS, palw(clientRectangle.Right), 0, (uint)clientRectangle.Right, (uint)clientRectangle.Bottom, iseditor.progscale, 1, ref swidget, iseditor.curselectedprogitem, runing, INTER.myiS._iVis, ref maxx, ref maxy, (uint)iseditor.offsetscrollprogx, (uint)iseditor.offsetscrollprogy)) {
			pleaseinvalidate++;
		}

		// Scroll offsets are in screen units, so dividing by progscale brings them to layout
		// units. A 400-unit margin is then added to both extents.
		__maxy += (int)(iseditor.offsetscrollprogy / iseditor.progscale);
		__maxx += (int)(iseditor.offsetscrollprogx / iseditor.progscale);

		maxx += (uint)(__maxx + 400);
		maxy += (uint)(__maxy + 400);




		if ((iseditor.overpalette != 0) && (runing == 0)) {

			if (0 != iscratch.iS_renderpalette(0, 0, iseditor.curcat, ref iscratch.iSis, 0, 0, (uint)palw(clientRectangle.Right), (uint)(((float)(clientRectangle.Bottom)) / (iseditor.palettescale)), iseditor.palettescale, ref iseditor.piPis, iseditor.curselectedpaletteitem, 1, ref iseditor.iUis, ref INTER.myiS, iseditor.forcepaletteupdate, ref palmaxy, iseditor.offsetscrollpalettey, 0)) {
				pleaseinvalidate++;
			}
		}
		// The snapshot replaces the live program, so preview edits last only for this frame.
		if ((runing == 0) && (dop != 0)) {

			INTER.myiS = duplicate(oldINTERS);
		}
		// A block dragged from the palette is drawn at the pointer from the palette's block list.
		// A moved block comes from the program's list, shifted by the palette width and the scroll
		// offsets.
		if ((runing == 0) && (iseditor.dragingitem != -1)) {
			uint maxx2 = 0;
			uint maxy2 = 0;
			List<iscratch._iPi> newcorps = new List<iscratch._iPi>();
			List<iscratch._iVi> newvars = new List<iscratch._iVi>();

			iscratch.iS_renderblock(0, 0, 0, (uint)iseditor.dragingitem, iseditor.dragx, iseditor.dragy, iseditor.dragx, iseditor.dragy, iseditor.dragingitem, ref maxx2, ref maxy2, iseditor.dragingitem, 1, 0, ref newcorps, ref iscratch.iSis, 0, ref newvars, 0, 0);

		}
		if ((runing == 0) && (iseditor.movingitem != -1)) {
			uint maxx2 = 0;
			uint maxy2 = 0;
			List<iscratch._iPi> newcorps = new List<iscratch._iPi>();
			List<iscratch._iVi> newvars = new List<iscratch._iVi>();

			iscratch.iS_renderblock(0, 0, 0, (uint)iseditor.movingitem, iseditor.movex + (palw(clientRectangle.Right)), iseditor.movey, iseditor.movex + (palw(clientRectangle.Right)) - (int)(iseditor.offsetscrollprogx / iseditor.progscale), iseditor.movey - (int)(iseditor.offsetscrollprogy / iseditor.progscale), iseditor.movingitem, ref maxx2, ref maxy2, iseditor.movingitem, 1, 0, ref newcorps, ref INTER.myiS._iSis, 0, ref newvars, 0, 0);

		}
		// Program scrollbars are recomputed only when nothing is being moved. If the scaled extent
		// exceeds the viewport, scrolling is enabled and the offset clamped so the view cannot
		// pass the end: extent 1500, viewport 800 and offset 900 clamp to 700. Otherwise the
		// offset resets to 0. A changed offset requests another repaint.
		if (iseditor.movingitem == -1) {
			int scy = iseditor.offsetscrollprogy;

			maxy = (uint)((float)maxy * iseditor.progscale);


			if (maxy > clientRectangle.Bottom) {
				iseditor.canscrollprogy = 1;
				iseditor.maxprogy = (int)((float)maxy);

				if (iseditor.offsetscrollprogy + clientRectangle.Bottom > maxy) {
					iseditor.offsetscrollprogy=(int)((float)maxy - (float)(clientRectangle.Bottom));
				}
				iscratch.iS_drawverticalscrollbar(0, 0, 0, (uint)(((float)(clientRectangle.Right)) / (iseditor.progscale)), (uint)clientRectangle.Bottom, iseditor.progscale, maxy, (uint)iseditor.offsetscrollprogy);
			} else {
				iseditor.offsetscrollprogy = 0;
				iseditor.canscrollprogy = 0;
			}
			if (scy != iseditor.offsetscrollprogy) {
				pleaseinvalidate++;
			}

			int scx = iseditor.offsetscrollprogx;
			maxx = (uint)((float)maxx * iseditor.progscale);

			// The horizontal viewport excludes the palette: Right - palw(Right).
			uint bwidthsc = (uint)(clientRectangle.Right - palw(clientRectangle.Right));
			if (maxx > bwidthsc) {
				iseditor.canscrollprogx = 1;
				iseditor.maxprogx = (int)((float)maxx);

				if (iseditor.offsetscrollprogx + bwidthsc > maxx) {
					iseditor.offsetscrollprogx=(int)((float)maxx - (float)(bwidthsc));
				}

				iscratch.iS_drawhorizontalscrollbar(0, (palw(clientRectangle.Right)), 0, bwidthsc, (uint)(((float)(clientRectangle.Bottom)) / (iseditor.progscale)), iseditor.progscale, maxx, (uint)iseditor.offsetscrollprogx);
			} else {
				iseditor.offsetscrollprogx = 0;
				iseditor.canscrollprogx = 0;
			}
			if (scx != iseditor.offsetscrollprogx) {
				pleaseinvalidate++;
			}

		}

		// Palette scrolling follows the same rules, using palmaxy from the palette renders,
		// whether or not a block is being moved.
		maxy = (uint)((float)palmaxy * (iseditor.palettescale));

		if (maxy > clientRectangle.Bottom) {
			iseditor.canscrollpalettey = 1;
			iseditor.maxpalettey = (int)((float)maxy);

			if (iseditor.offsetscrollpalettey + clientRectangle.Bottom > maxy) {
				iseditor.offsetscrollpalettey=(int)((float)maxy - (float)(clientRectangle.Bottom));
			}
			iscratch.iS_drawverticalscrollbar(0, 0, 0, (uint)palw(clientRectangle.Right), (uint)clientRectangle.Bottom, iseditor.palettescale, maxy, (uint)iseditor.offsetscrollpalettey);
		} else {
			iseditor.offsetscrollpalettey = 0;
			iseditor.canscrollpalettey = 0;
		}
		// A forced palette update applies to this frame only.
		iseditor.forcepaletteupdate = 0;
	}



	/// <summary>
	/// Entry point from the paint component. indraw drops nested paint calls, and ge is set before
	/// draw so the static helpers can draw. Exceptions from draw are swallowed, so indraw is still
	/// cleared and the next paint can run. iscratch.BD is reset after every paint that got past the
	/// guard.
	/// </summary>
	protected void Paint_onPaint(PaintEventArgs e) {

		if (indraw) {
			return;
		}
		pcount++;
		ge = e;
		indraw = true;
		try {
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
			e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			e.Graphics.Clear(Color.FromArgb(100, 255, 255, 255));
			if (!dontdraw) draw();
		} catch (Exception) {

		}
		indraw = false;
		iscratch.BD = 0;

	}
	/// <summary>
	/// Viewport of the latest draw.
	/// </summary>
	public static Rectangle screenrect;
	/// <summary>
	/// Program being edited; draw returns at once while this is null.
	/// </summary>
	public interpretor INTER;

	/// <summary>
	/// Set by Start once the paint listener is attached; draw does nothing until then.
	/// </summary>
	public static bool initialized = false;
	private iscratch._iS iS;
	/// <summary>
	/// When true, paints still clear the surface but skip draw.
	/// </summary>
	public static bool dontdraw = false;

	/// <summary>
	/// Reentry guard for Paint_onPaint.
	/// </summary>
	private static bool indraw;
}
