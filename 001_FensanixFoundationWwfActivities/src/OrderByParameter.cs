namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// A column by which the rows are sorted.
	/// </summary>
	public class OrderByParameter
	{
		public string ColumnName { get; set; }
	}
}
