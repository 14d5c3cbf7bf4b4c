using System.Drawing;

namespace Fensanix.Foundation.Drawing
{
	/// <summary>
	/// The colors an activity's body is painted with.
	/// </summary>
	public class ColorSet
	{
		public ColorSet(Color borderColor, Color backColor)
		{
			BorderColor = borderColor;
			BackColor = backColor;
		}

		public Color BorderColor { get; private set; }

		public Color BackColor { get; private set; }
	}
}
