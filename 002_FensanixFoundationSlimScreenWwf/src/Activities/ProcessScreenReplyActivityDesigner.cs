using System.Collections;
using System.ComponentModel;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Drawing.Resources;

namespace Fensanix.Foundation.SlimScreen.Wwf.Activities
{
	/// <summary>
	/// Designer for ProcessScreenReplyActivity
	/// </summary>
	public class ProcessScreenReplyActivityDesigner : CaseActivityDesigner
	{
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			// The cast yields null if the designer is attached to some other activity type, and
			// the next call would then throw.
			ProcessScreenReplyActivity processScreenReplyActivity = Activity as ProcessScreenReplyActivity;
			// Adds the activity's dynamic properties to the ones the base has already filtered.
			processScreenReplyActivity.GetPropertyDescriptors(properties);
		}

		protected override void OnActivityChanged(System.Workflow.ComponentModel.Design.ActivityChangedEventArgs e)
		{
			base.OnActivityChanged(e);

			//Causes refresh of the Pick-ResultParameters-Here story
			TypeDescriptor.Refresh(e.Activity);
		}

		/// <summary>
		/// Reimplementing the base property, because of the Collect symbol colisions.
		/// </summary>
		public override System.Drawing.Image Image
		{
			// A fixed image is always returned; the setter still stores the value in the base.
			get { return ImagePool.Mail; }
			protected set { base.Image = value; }
		}
	}
}
