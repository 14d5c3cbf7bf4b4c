/*
 * Supplies how the show-screen activity looks in the workflow designer: a fixed monitor image from
 * the shared image pool, a display-shaped body outline and the green color set.
 */
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

using Fensanix.Foundation.Drawing;
using Fensanix.Foundation.Drawing.Resources;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.SlimScreen.Wwf.Activities
{
    public partial class ShowScreenActivityDesigner : BaseActivityDesigner
    {
        public override Image Image
        {
            get
            {
                return ImagePool.Monitor2;
            }
            protected set
            {
                base.Image = value;
            }
        }

        /// <summary>
        /// The shape is rebuilt from whatever rectangle is passed in, so it scales with the bounds
        /// it is given.
        /// </summary>
        protected override GraphicsPath GetBodyPath( System.Drawing.Rectangle borders )
        {
            return ShapeProvider.Display( borders );
        }

        protected override ColorSet ColorSet
        {
            get
            {
                return ColorSetProvider.Green;
            }
        }
    }
}
