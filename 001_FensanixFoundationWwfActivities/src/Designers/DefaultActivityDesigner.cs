namespace Fensanix.Foundation.Wwf.Activities.Designers
{
	/// <summary>
	/// Designer for DefaultActivity.
	/// </summary>
	public class DefaultActivityDesigner : BaseActivityDesigner
	{
	}
}
