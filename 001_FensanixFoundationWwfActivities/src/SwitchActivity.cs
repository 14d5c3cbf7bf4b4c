using System.Workflow.ComponentModel;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Runs the first CaseActivity child that matches, after preparing it; when none matches, runs
	/// its DefaultActivity, if it has one.
	/// </summary>
	public class SwitchActivity : CompositeActivity
	{
		protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
		{
			DefaultActivity defaultActivity = null;
			foreach (Activity child in EnabledActivities)
			{
				CaseActivity caseActivity = child as CaseActivity;
				if (caseActivity != null && caseActivity.Matches(this, executionContext))
				{
					caseActivity.Prepare(this);
					executionContext.ExecuteActivity(caseActivity);
					return ActivityExecutionStatus.Closed;
				}

				defaultActivity = defaultActivity ?? child as DefaultActivity;
			}

			if (defaultActivity != null)
			{
				executionContext.ExecuteActivity(defaultActivity);
			}

			return ActivityExecutionStatus.Closed;
		}
	}
}
