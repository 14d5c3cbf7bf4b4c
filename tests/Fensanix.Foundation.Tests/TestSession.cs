/*
 * Test hosting for the WWF slim-screen service: TestSession builds the service with a workflow
 * type provider and RecordingSessionManager as the session manager type, then asks for a driver
 * for console/7. It subscribes to the driver's events before starting it and queues each report in
 * a blocking collection. Tests pull screens, "finished" and failures from that queue in order.
 * Reply builds reply messages from IMenuScreenReply methods, and FixedWorkflowTypeProvider lets a
 * test run one chosen workflow type for any device.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Workflow.Runtime;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.SlimScreen;
using Fensanix.Foundation.SlimScreen.Wwf;
using Fensanix.Foundation.SlimScreen.Wwf.Example;
using Xunit;

namespace Fensanix.Foundation.Tests
{
	/// <summary>The host's session manager for tests: it only keeps the driver provider it is made with.</summary>
	public sealed class RecordingSessionManager : ISessionManager
	{
		/// <summary>
		/// The service is given this type rather than an instance, and Provider reads the provider
		/// back through the service's SessionManager.
		/// </summary>
		public RecordingSessionManager(ISessionDriverProvider sessionDriverProvider)
		{
			SessionDriverProvider = sessionDriverProvider;
		}

		public ISessionDriverProvider SessionDriverProvider { get; private set; }

		public void Start()
		{
		}

		public void Dispose()
		{
		}
	}

	public sealed class FixedWorkflowTypeProvider : IWorkflowTypeProvider
	{
		private readonly Type m_workflowType;

		public FixedWorkflowTypeProvider(Type workflowType)
		{
			m_workflowType = workflowType;
		}

		/// <summary>
		/// The device type and instance id are ignored; every device gets the same workflow type.
		/// </summary>
		public Type GetWorkflowType(string deviceType, string deviceInstanceId)
		{
			return m_workflowType;
		}
	}

	/// <summary>
	/// Starts the service as the example program does, starts one device session and queues what
	/// its driver reports: screens, "finished" and unhandled exceptions.
	/// </summary>
	public sealed class TestSession : IDisposable
	{
		private readonly WwfSlimScreenService m_service;
		private readonly BlockingCollection<object> m_events = new BlockingCollection<object>();

		public TestSession(IWorkflowTypeProvider workflowTypeProvider)
		{
			m_service = new WwfSlimScreenService(workflowTypeProvider, typeof(RecordingSessionManager));
			m_service.Start();
			Driver = Provider.GetDriver("console", "7");
			// Handlers are attached before Driver.Start, so the first screen cannot be raised
			// before anyone listens.
			Driver.NewScreenForDevice += (sender, e) =>
			{
				// The handler reads the ambient workflow instance id, which is only available
				// while the event is raised from inside the running workflow.
				WorkflowId = WorkflowEnvironment.WorkflowInstanceId;
				m_events.Add(e);
			};
			Driver.Finished += (sender, e) => m_events.Add("finished");
			Driver.UnhandledException += (sender, e) => m_events.Add(e.ExceptionObject);
			Driver.Start();
		}

		public TestSession(Type workflowType) : this(new FixedWorkflowTypeProvider(workflowType))
		{
		}

		public ISessionDriverProvider Provider
		{
			get { return ((RecordingSessionManager)m_service.SessionManager).SessionDriverProvider; }
		}

		public ISessionDriver Driver { get; private set; }

		/// <summary>The id of the workflow instance that showed the last screen.</summary>
		public Guid WorkflowId { get; private set; }

		public object Next()
		{
			object e;
			// Blocks for up to ten seconds and fails the test if nothing arrives, so a hung
			// workflow cannot stall the run.
			Assert.True(m_events.TryTake(out e, 10000), "the session reported nothing");
			return e;
		}

		public bool ReportsNothingFor(int milliseconds)
		{
			object e;
			// Any event that does arrive within the wait is taken off the queue.
			return !m_events.TryTake(out e, milliseconds);
		}

		public NewScreenForDeviceEventArgs NextScreen()
		{
			return Assert.IsType<NewScreenForDeviceEventArgs>(Next());
		}

		public Exception NextFailure()
		{
			// Unhandled exceptions are expected to arrive wrapped in a FensanixException; the
			// wrapped cause is returned.
			FensanixException failure = Assert.IsType<FensanixException>(Next());
			return failure.InnerException;
		}

		public static string Describe(NewScreenForDeviceEventArgs screen)
		{
			return screen.ScreenInterfaceType.Name + " " + screen.ScreenCultureInfo + ": " + string.Join("; ", screen.InitializationParameters.Select(p => p.Name + "=" + p.Value));
		}

		public void Reply(string method, params object[] values)
		{
			// Values fill the method's parameters by position; passing more values than the method
			// has parameters throws on the index.
			Message message = Message.FromInterfaceMethod(typeof(IMenuScreenReply), method);
			for (int i = 0; i < values.Length; i++)
			{
				message.Parameters[i].Value = values[i];
			}

			Driver.ProcessScreenReply(message);
		}

		public void Dispose()
		{
			m_service.Dispose();
		}
	}
}
