using System;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.Wwf
{
	/// <summary>
	/// The error messages of the workflow foundation; each is logged as it is made.
	/// </summary>
	public static class FensanixErrors
	{
		public static string ExpectedServiceNotAvailable(ILog log, Type serviceType)
		{
			string message = "The expected service " + serviceType + " is not available in the workflow runtime.";
			log.Error(message);
			return message;
		}
	}
}
