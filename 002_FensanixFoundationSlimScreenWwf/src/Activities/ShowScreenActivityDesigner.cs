/*
 * Adds ShowScreenActivity's dynamic screen initialization properties to the designer's property
 * list, and refreshes the activity's type descriptor on each change so that a new ScreenType
 * rebuilds that list.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing.Design;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.Runtime;
using Fensanix.Foundation.Reflection;
using Fensanix.Foundation.Wwf.Activities;

namespace Fensanix.Foundation.SlimScreen.Wwf.Activities
{
	///<summary/>
	public partial class ShowScreenActivityDesigner
	{
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);
			ShowScreenActivity showScreenActivity = Activity as ShowScreenActivity;
			// The descriptors are added after base filtering, so they sit next to the activity's
			// static properties in the grid.
			showScreenActivity.GetPropertyDescriptors(properties);
		}

		protected override void OnActivityChanged(ActivityChangedEventArgs e)
		{
			base.OnActivityChanged(e);

			//Causes refresh of the Extended Propeties section
			TypeDescriptor.Refresh(e.Activity);
		}
	}

}
