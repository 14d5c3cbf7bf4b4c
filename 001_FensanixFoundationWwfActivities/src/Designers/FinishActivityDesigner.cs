namespace Fensanix.Foundation.Wwf.Activities.Designers
{
	/// <summary>
	/// Designer for FinishActivity.
	/// </summary>
	public class FinishActivityDesigner : BaseActivityDesigner
	{
	}
}
