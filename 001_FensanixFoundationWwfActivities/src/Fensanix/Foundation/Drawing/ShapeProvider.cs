using System.Drawing;
using System.Drawing.Drawing2D;

namespace Fensanix.Foundation.Drawing
{
	/// <summary>
	/// Outlines of activity bodies within given borders.
	/// </summary>
	public static class ShapeProvider
	{
		public static GraphicsPath Circle(Rectangle borders)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(borders);
			return path;
		}

		/// <summary>
		/// A screen on a stand: the screen takes the upper four fifths.
		/// </summary>
		public static GraphicsPath Display(Rectangle borders)
		{
			int screenHeight = borders.Height * 4 / 5;
			GraphicsPath path = new GraphicsPath();
			path.AddRectangle(new Rectangle(borders.X, borders.Y, borders.Width, screenHeight));
			path.AddRectangle(new Rectangle(borders.X + borders.Width / 3, borders.Y + screenHeight, borders.Width / 3, borders.Height - screenHeight));
			return path;
		}
	}
}
