using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Reflection;

namespace Fensanix.Foundation.SlimScreen.Wwf.Example
{
	/// <summary>
	/// Runs one device session on the console: Example DEVICE_TYPE DEVICE_INSTANCE_ID. Each screen
	/// shown is printed; each line typed is a reply, a method of the screen's reply interface and
	/// its arguments; an empty line or the end of input stops the session.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			using (WwfSlimScreenService service = new WwfSlimScreenService(new WorkflowTypeProvider(), typeof(ConsoleSessionManager)))
			{
				service.Start();
				return ((ConsoleSessionManager)service.SessionManager).Run(Console.In);
			}
		}
	}

	/// <summary>
	/// Runs SessionWorkflow for devices of type "console".
	/// </summary>
	public class WorkflowTypeProvider : IWorkflowTypeProvider
	{
		public Type GetWorkflowType(string deviceType, string deviceInstanceId)
		{
			return deviceType == "console" ? typeof(SessionWorkflow) : null;
		}
	}

	/// <summary>
	/// Connects the console, as the device named on the command line, to its session driver.
	/// </summary>
	public class ConsoleSessionManager : ISessionManager
	{
		private readonly ISessionDriverProvider m_sessionDriverProvider;
		private readonly ManualResetEvent m_ended = new ManualResetEvent(false);
		private readonly AutoResetEvent m_screenShown = new AutoResetEvent(false);
		private int m_endCount;
		private ISessionDriver m_driver;
		private Type m_screenType;
		private int m_exitCode;

		public ConsoleSessionManager(ISessionDriverProvider sessionDriverProvider)
		{
			m_sessionDriverProvider = sessionDriverProvider;
		}

		public void Start()
		{
			string[] args = Environment.GetCommandLineArgs();
			m_driver = m_sessionDriverProvider.GetDriver(args[1], args[2]);
			m_driver.NewScreenForDevice += OnNewScreenForDevice;
			m_driver.Finished += (sender, e) => End("Session finished", 0);
			m_driver.UnhandledException += (sender, e) => End("Session failed: " + ((Exception)e.ExceptionObject).InnerException.Message, 1);
			m_driver.Start();
		}

		/// <summary>
		/// Once each screen has shown, sends the line read as its reply, until the session ends or an
		/// empty line or the end of input stops it.
		/// </summary>
		public int Run(TextReader input)
		{
			Thread reader = new Thread(() =>
			{
				string line;
				while (m_screenShown.WaitOne() && !string.IsNullOrEmpty(line = input.ReadLine()))
				{
					m_driver.ProcessScreenReply(ToReply(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)));
				}

				m_driver.Stop();
				End("Session stopped", 0);
			});
			reader.IsBackground = true;
			reader.Start();
			m_ended.WaitOne();
			return m_exitCode;
		}

		public void Dispose()
		{
			m_ended.Close();
		}

		private Message ToReply(string[] words)
		{
			Collection<PropertyInfo> replyInterfaces = ReflectionHelper.GetPropertiesWithAttribute(m_screenType, typeof(ScreenReplyInterfaceAttribute));
			Message reply;
			try
			{
				reply = Message.FromInterfaceMethod(replyInterfaces[0].PropertyType, words[0]);
			}
			catch (Exception)
			{
				return new Message(words[0]);
			}

			for (int i = 0; i < reply.Parameters.Count && i + 1 < words.Length; i++)
			{
				reply.Parameters[i].Value = Convert.ChangeType(words[i + 1], reply.Parameters[i].Type, CultureInfo.InvariantCulture);
			}

			return reply;
		}

		private void OnNewScreenForDevice(object sender, NewScreenForDeviceEventArgs e)
		{
			m_screenType = e.ScreenInterfaceType;
			Console.WriteLine("Screen {0} ({1})", e.ScreenInterfaceType.Name, e.ScreenCultureInfo);
			foreach (Parameter parameter in e.InitializationParameters)
			{
				Console.WriteLine("  {0} = {1}", parameter.Name, parameter.Value);
			}

			m_screenShown.Set();
		}

		/// <summary>
		/// Ends the session with the first of finished, stopped or failed; any later one is ignored.
		/// </summary>
		private void End(string text, int exitCode)
		{
			if (Interlocked.Increment(ref m_endCount) > 1)
			{
				return;
			}

			Console.WriteLine(text);
			m_exitCode = exitCode;
			m_ended.Set();
		}
	}
}
