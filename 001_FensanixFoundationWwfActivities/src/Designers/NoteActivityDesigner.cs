namespace Fensanix.Foundation.Wwf.Activities.Designers
{
	/// <summary>
	/// Designer for NoteActivity.
	/// </summary>
	public class NoteActivityDesigner : BaseActivityDesigner
	{
	}
}
