using System.Workflow.ComponentModel;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Base of the Fensanix workflow activities.
	/// </summary>
	public class BaseActivity : Activity
	{
	}
}
