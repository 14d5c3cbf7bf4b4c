namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// A parameter declared at design time by name and type.
	/// </summary>
	public class DynamicPropertyDeclaration
	{
		public string Name { get; set; }

		public DynamicPropertyType Type { get; set; }
	}
}
