using System;

namespace Fensanix.Foundation
{
	/// <summary>
	/// Argument checks that throw when a value is missing.
	/// </summary>
	public static class Validate
	{
		public static void IsNotNull(object value, string name)
		{
			if (value == null)
			{
				throw new ArgumentNullException(name);
			}
		}

		public static void IsNotNullOrEmpty(string value, string name)
		{
			IsNotNull(value, name);
			if (value.Length == 0)
			{
				throw new ArgumentException("The value must not be empty.", name);
			}
		}
	}
}
