/*
 * Paints a DecisionActivity like any BaseActivityDesigner, then writes its TrueText and FalseText
 * at the midpoints of the edges named by TrueEdge and FalseEdge.
 */
using System.Drawing;
using System.Workflow.ComponentModel.Design;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Paints a DecisionActivity with its YES and NO texts at the edges its links leave from.
	/// </summary>
	public class DecisionActivityDesigner : BaseActivityDesigner
	{
		protected override void OnPaint(ActivityDesignerPaintEventArgs e)
		{
			base.OnPaint(e);

			// The cast throws if this designer is attached to anything other than a
			// DecisionActivity.
			DecisionActivity decision = (DecisionActivity)Activity;
			using (Font font = new Font(FontFamily.GenericSansSerif, 8))
			{
				e.Graphics.DrawString(decision.TrueText, font, Brushes.Black, EdgePoint(decision.TrueEdge));
				e.Graphics.DrawString(decision.FalseText, font, Brushes.Black, EdgePoint(decision.FalseEdge));
			}
		}

		/// <summary>
		/// Midpoint of the named edge of Bounds; e.g. bounds (10, 20, 100, 40) with Left give (10,
		/// 40). Bottom and any other value fall to the default case. The point is where the text's
		/// top-left corner goes.
		/// </summary>
		private PointF EdgePoint(DesignerEdges edge)
		{
			Rectangle b = Bounds;
			switch (edge)
			{
				case DesignerEdges.Left:
					return new PointF(b.Left, b.Top + b.Height / 2);
				case DesignerEdges.Right:
					return new PointF(b.Right, b.Top + b.Height / 2);
				case DesignerEdges.Top:
					return new PointF(b.Left + b.Width / 2, b.Top);
				default:
					return new PointF(b.Left + b.Width / 2, b.Bottom);
			}
		}
	}
}
