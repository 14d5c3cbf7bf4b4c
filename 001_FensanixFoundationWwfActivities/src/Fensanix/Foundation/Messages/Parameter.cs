using System;

namespace Fensanix.Foundation.Messages
{
	/// <summary>
	/// A named, typed value of a message.
	/// </summary>
	[Serializable]
	public class Parameter
	{
		private readonly string m_name;
		private readonly Type m_type;

		public Parameter(string name, Type type)
		{
			m_name = name;
			m_type = type;
		}

		public string Name
		{
			get { return m_name; }
		}

		public Type Type
		{
			get { return m_type; }
		}

		public object Value { get; set; }
	}
}
