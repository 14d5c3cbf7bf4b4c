/*
 * A workflow activity that, when run, writes a debug log entry and completes at once, marking an
 * end point without doing any work.
 */
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Wwf.Activities;
using Fensanix.Foundation.Wwf.Activities.Designers;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Reflection;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Registered for both root and ordinary designer roles, so the same designer serves whether
	/// the activity is opened as the design root or placed inside another workflow.
	/// </summary>
	[Designer(typeof(FinishActivityDesigner), typeof(IRootDesigner))]
	[Designer(typeof(FinishActivityDesigner), typeof(IDesigner))]
	public class FinishActivity : BaseActivity
	{
		private static ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		[DebuggerNonUserCode]
		private void InitializeComponent()
		{
			Name = "Finish";
		}

		public FinishActivity()
		{
			InitializeComponent();
		}

		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			s_log.Debug("Execute");

			// Returning Closed reports completion synchronously, so the runtime continues without
			// waiting for a later event.
			return ActivityExecutionStatus.Closed;
		}
	}
}
