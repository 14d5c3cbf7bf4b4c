using System.Drawing;

namespace Fensanix.Foundation.Drawing.Resources
{
	/// <summary>
	/// The designers' icons. Their art is not part of this library: each is a blank 16x16
	/// placeholder.
	/// </summary>
	public static class ImagePool
	{
		private static Image s_monitor2;
		private static Image s_mail;

		public static Image Monitor2
		{
			get { return s_monitor2 ?? (s_monitor2 = new Bitmap(16, 16)); }
		}

		public static Image Mail
		{
			get { return s_mail ?? (s_mail = new Bitmap(16, 16)); }
		}
	}
}
