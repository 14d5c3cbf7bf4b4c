/*
 * Builds the error messages of the slim screen service. Each method writes its message to the
 * given log at error level and returns it, so the caller can put the same text into the exception
 * it throws.
 */
using System;
using Fensanix.Foundation.Diagnostics;

namespace Fensanix.Foundation.SlimScreen.Wwf
{
	///<summary>
	/// The error messages of the slim screen service; each is logged as it is made.
	///</summary>
	public static class FensanixErrors
	{
		public static string FailedToDetermineWorkflowType(ILog log, string deviceType, string deviceInstanceId)
		{
			return Log(log, "No workflow type for device type '" + deviceType + "', device instance id '" + deviceInstanceId + "'.");
		}

		public static string UnknownWorkflowInstanceId(ILog log, Guid workflowInstanceId)
		{
			return Log(log, "Unknown workflow instance id " + workflowInstanceId + ".");
		}

		public static string UnhandledExceptionInWorkflow(ILog log)
		{
			return Log(log, "The workflow ended with an unhandled exception.");
		}

		public static string UnrecognizedScreenType(ILog log)
		{
			return Log(log, "The screen type is not set.");
		}

		/// <summary>
		/// Shared by every message method: logs first, then returns the text unchanged.
		/// </summary>
		private static string Log(ILog log, string message)
		{
			log.Error(message);
			return message;
		}
	}
}
