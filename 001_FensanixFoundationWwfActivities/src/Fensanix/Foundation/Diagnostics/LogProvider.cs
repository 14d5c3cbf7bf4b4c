/*
 * Hands out ILog loggers that write each call as one trace line made of the level, the logger's
 * name and the message. Format calls format the message with the invariant culture before it is
 * written.
 */
using System;
using System.Globalization;

namespace Fensanix.Foundation.Diagnostics
{
	/// <summary>
	/// Hands out loggers that write to System.Diagnostics.Trace, so the host's trace listeners
	/// decide where the lines go.
	/// </summary>
	public static class LogProvider
	{
		public static ILog GetLogger(Type type)
		{
			// Loggers are named after the type's full name and are not cached, so each call makes
			// a new one.
			return new TraceLog(type.FullName);
		}

		private sealed class TraceLog : ILog
		{
			private readonly string m_name;

			public TraceLog(string name)
			{
				m_name = name;
			}

			public void Debug(object message)
			{
				Write("DEBUG", message);
			}

			public void Debug(object message, Exception exception)
			{
				// The exception is appended with its string form, which includes its type, message
				// and stack trace.
				Write("DEBUG", message + " " + exception);
			}

			public void DebugFormat(string format, params object[] args)
			{
				// The invariant culture keeps numbers and dates in log lines the same on every
				// machine.
				Write("DEBUG", string.Format(CultureInfo.InvariantCulture, format, args));
			}

			public void Warn(object message)
			{
				Write("WARN", message);
			}

			public void WarnFormat(string format, params object[] args)
			{
				Write("WARN", string.Format(CultureInfo.InvariantCulture, format, args));
			}

			public void Error(object message)
			{
				Write("ERROR", message);
			}

			private void Write(string level, object message)
			{
				// E.g. Warn("low") on a logger for Fensanix.Foundation.X writes "WARN
				// Fensanix.Foundation.X low".
				System.Diagnostics.Trace.WriteLine(level + " " + m_name + " " + message);
			}
		}
	}
}
