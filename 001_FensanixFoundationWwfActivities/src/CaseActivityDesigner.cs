/*
 * Customizes the base activity designer so that a case activity is drawn as an orange circle with
 * no image. Each override replaces one piece of the base designer's appearance: the color set, the
 * image area, the body outline and the image.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Fensanix.Foundation.Drawing;

namespace Fensanix.Foundation.Wwf.Activities
{
    public class CaseActivityDesigner : BaseActivityDesigner
    {
        /// <summary>
        /// Pixel layout of the image area; the offsets are measured from the designer's Location.
        /// </summary>
        private static class Defaults
        {
            public const Int32 IMAGE_AREA_WIDTH = 16;
            public const Int32 IMAGE_AREA_HEIGHT = 16;
            public const Int32 IMAGE_OFFSET_X = 15; // X-axis of image area relative to left boundary of control
            public const Int32 IMAGE_OFFSET_Y = 3; // Y-axis of image area relative to top of the control
        }

        protected override ColorSet ColorSet
        {
            get
            {
                return ColorSetProvider.Orange;
            }
        }

        protected override Rectangle ImageRectangle
        {
            get
            {
                // Example: at Location (100, 40) the image area is the 16x16 rectangle starting at
                // (115, 43).
                return new Rectangle(Location.X + Defaults.IMAGE_OFFSET_X, Location.Y + Defaults.IMAGE_OFFSET_Y, Defaults.IMAGE_AREA_WIDTH, Defaults.IMAGE_AREA_HEIGHT);
            }
        }

        protected override GraphicsPath GetBodyPath(Rectangle borders)
        {
            // The body outline is a circle fitted inside the given borders.
            return ShapeProvider.Circle(borders);
        }

        public override Image Image
        {
            // Always returns null, so readers of Image get no picture even after the setter has
            // passed a value on to the base property.
            get
            {
                return null;
            }
            protected set
            {
                base.Image = value;
            }
        }
    } // class CaseActivityDesigner
} // namespace Fensanix.Foundation.Wwf.Activities
