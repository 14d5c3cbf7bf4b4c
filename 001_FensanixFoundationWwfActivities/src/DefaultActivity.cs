/*
 * A workflow activity with no behaviour of its own beyond the base class, drawn by its own
 * designer and named on construction.
 */
using Fensanix.Foundation.Wwf.Activities.Designers;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace Fensanix.Foundation.Wwf.Activities
{
	[Designer(typeof(DefaultActivityDesigner), typeof(IDesigner))]
	public class DefaultActivity : BaseActivity
	{
		public DefaultActivity()
		{
			InitializeComponent();
		}

		[DebuggerNonUserCode]
		private void InitializeComponent()
		{
			Name = "DefaultActivity";
		}
	}
}
