namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// Matches a column against a value; the value comes from the binding named PropertyName when
	/// that is set.
	/// </summary>
	public class WhereParameter
	{
		public string ColumnName { get; set; }

		public string PropertyName { get; set; }

		public object Value { get; set; }
	}
}
