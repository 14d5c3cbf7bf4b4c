/*
 * Named, ready-made color sets for activity designers.
 */
using System.Drawing;

namespace Fensanix.Foundation.Drawing
{
	public static class ColorSetProvider
	{
		/// <summary>
		/// Static instances, so every designer that uses Orange or Green shares the same ColorSet
		/// object.
		/// </summary>
		private static readonly ColorSet s_orange = new ColorSet(Color.DarkOrange, Color.Moccasin);
		private static readonly ColorSet s_green = new ColorSet(Color.DarkGreen, Color.Honeydew);

		public static ColorSet Orange
		{
			get { return s_orange; }
		}

		public static ColorSet Green
		{
			get { return s_green; }
		}
	}
}
