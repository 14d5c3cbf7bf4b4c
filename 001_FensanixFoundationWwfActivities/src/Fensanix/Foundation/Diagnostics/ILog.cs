/*
 * Logging calls at debug, warning and error level that the foundation's classes write through.
 */
using System;

namespace Fensanix.Foundation.Diagnostics
{
	/// <summary>
	/// A named logger.
	/// </summary>
	public interface ILog
	{
		void Debug(object message);
		/// <summary>
		/// Logs the message together with the exception.
		/// </summary>
		void Debug(object message, Exception exception);
		void DebugFormat(string format, params object[] args);
		void Warn(object message);
		void WarnFormat(string format, params object[] args);
		void Error(object message);
	}
}
