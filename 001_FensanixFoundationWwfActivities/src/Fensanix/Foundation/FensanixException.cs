using System;

namespace Fensanix.Foundation
{
	/// <summary>
	/// An error of the Fensanix foundation; its message comes from a FensanixErrors class.
	/// </summary>
	[Serializable]
	public class FensanixException : Exception
	{
		public FensanixException(string message)
			: base(message)
		{
		}

		public FensanixException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
