using System.Collections.ObjectModel;

namespace Fensanix.Foundation.Wwf.Activities
{
	/// <summary>
	/// A group of where parameters that stands as one.
	/// </summary>
	public class WhereParameterCombination : WhereParameter
	{
		private readonly Collection<WhereParameter> m_whereParameters = new Collection<WhereParameter>();

		public Collection<WhereParameter> WhereParameters
		{
			get { return m_whereParameters; }
		}
	}
}
