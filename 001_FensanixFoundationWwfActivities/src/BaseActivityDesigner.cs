/*
 * Paints an activity on the workflow design surface. OnPaint fills and outlines the path that
 * GetBodyPath builds from the designer's Bounds, using the colors of ColorSet, then draws the
 * designer's Image, if any, in ImageRectangle. Subclasses change the look by overriding those
 * three members.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Workflow.ComponentModel.Design;
using Fensanix.Foundation.Drawing;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Paints an activity as a body of its ColorSet in the shape of GetBodyPath, with its Image in
	/// ImageRectangle.
	/// </summary>
	public class BaseActivityDesigner : ActivityDesigner
	{
		/// <summary>
		/// One instance shared by all designers that don't override ColorSet.
		/// </summary>
		private static readonly ColorSet s_defaultColorSet = new ColorSet(Color.DimGray, Color.WhiteSmoke);

		protected virtual ColorSet ColorSet
		{
			get { return s_defaultColorSet; }
		}

		protected virtual Rectangle ImageRectangle
		{
			// A 16x16 square inset 4 pixels from the designer's top-left corner, e.g. Location
			// (100, 50) gives (104, 54, 16, 16).
			get { return new Rectangle(Location.X + 4, Location.Y + 4, 16, 16); }
		}

		protected virtual GraphicsPath GetBodyPath(Rectangle borders)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(borders);
			return path;
		}

		protected override void OnPaint(ActivityDesignerPaintEventArgs e)
		{
			ColorSet colorSet = ColorSet;
			// The path is disposed after each paint, so an override of GetBodyPath must return a
			// new path on each call.
			using (GraphicsPath body = GetBodyPath(Bounds))
			using (Brush fill = new SolidBrush(colorSet.BackColor))
			using (Pen border = new Pen(colorSet.BorderColor))
			{
				e.Graphics.FillPath(fill, body);
				e.Graphics.DrawPath(border, body);
			}

			// Drawn after the body so the icon stays on top of the fill.
			Image image = Image;
			if (image != null)
			{
				e.Graphics.DrawImage(image, ImageRectangle);
			}
		}
	}
}
