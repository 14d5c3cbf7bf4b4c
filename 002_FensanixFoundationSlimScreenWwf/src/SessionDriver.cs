using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.SlimScreen.Wwf
{
	///<summary>
	/// Used to control the workflows on a per-session basis.
	/// Basically wraps the control logic related to one workflow instance.
	///</summary>
	class SessionDriver : ISessionDriver
	{
		#region Construction
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sessionDriverManager"></param>
		/// <param name="workflowInstanceId"></param>
		/// <param name="deviceType"></param>
		/// <param name="deviceInstanceId"></param>
		public SessionDriver(SessionDriverManager sessionDriverManager, Guid workflowInstanceId, string deviceType, string deviceInstanceId)
		{
			s_log.DebugFormat(".ctor -- workflowInstanceId = {0}", workflowInstanceId);
			// All three identifiers are required; an empty device type or instance id is rejected
			// here rather than when events are raised.
			Validate.IsNotNull(sessionDriverManager, "sessionDriverManager");
			Validate.IsNotNullOrEmpty(deviceType, "deviceType");
			Validate.IsNotNullOrEmpty(deviceInstanceId, "deviceInstanceId");

			m_sessionDriverManager = sessionDriverManager;
			m_workflowInstanceId = workflowInstanceId;
			m_deviceType = deviceType;
			m_deviceInstanceId = deviceInstanceId;
		}
		#endregion

		#region Members
		private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private SessionDriverManager m_sessionDriverManager;
		private Guid m_workflowInstanceId;
		private string m_deviceType;
		private string m_deviceInstanceId;
		#endregion

		#region Properties
		///<summary>
		/// The device type of the device the session driver is serving.
		///</summary>
		public string DeviceType
		{
			get { return m_deviceType; }
		}

		///<summary>
		/// The device instance id of the device the session driver is serving.
		///</summary>
		public string DeviceInstanceId
		{
			get { return m_deviceInstanceId; }
		}
		#endregion

		#region Events
		///<summary>
		/// The event that "reports" that we have something to show
		///</summary>
		public event EventHandler<NewScreenForDeviceEventArgs> NewScreenForDevice
		{
			// Add and remove lock on the instance so concurrent subscribers cannot lose each
			// other's handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_newScreenForDevice += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_newScreenForDevice -= value; }
		}
		private EventHandler<NewScreenForDeviceEventArgs> m_newScreenForDevice;

		///<summary>
		/// The event that "reports" that the driver has finished
		///</summary>
		public event EventHandler<EventArgs> Finished
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_finished += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_finished -= value; }
		}
		private EventHandler<EventArgs> m_finished;

		///<summary>
		/// The event that "reports" that the driver has encountered an unhandled exception
		///</summary>
		public event EventHandler<UnhandledExceptionEventArgs> UnhandledException
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_unhandledException += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_unhandledException -= value; }
		}
		private EventHandler<UnhandledExceptionEventArgs> m_unhandledException;
		#endregion

		///<summary>
		/// Used to process a reply for the screen that was opened within the session, if any.
		///</summary>
		///<param name="message">The input parameters for the screen reply.</param>
		public void ProcessScreenReply(Message message)
		{
			s_log.DebugFormat("ProcessScreenReply -- Start -- Workflow instance id = {0}", m_workflowInstanceId);
			// The reply is routed through the manager by workflow instance id; this driver keeps
			// no screen state of its own.
			m_sessionDriverManager.ProcessScreenReply(m_workflowInstanceId, message);
			s_log.Debug("ProcessScreenReply -- Done");
		}

		///<summary>
		/// Starts the session.
		///</summary>
		public void Start()
		{
			s_log.DebugFormat("Start -- Start -- Workflow instance id = {0}", m_workflowInstanceId);
			// Start and Stop act on the single workflow instance this driver was created for.
			m_sessionDriverManager.StartWorkflowInstance(m_workflowInstanceId);
			s_log.Debug("Start -- Done");
		}

		///<summary>
		/// Stops the session.
		///</summary>
		public void Stop()
		{
			s_log.DebugFormat("Stop -- Start -- Workflow instance id = {0}", m_workflowInstanceId);
			// Stopping aborts the workflow instance rather than completing it.
			m_sessionDriverManager.AbortWorkflowInstance(m_workflowInstanceId);
			s_log.Debug("Stop -- Done");
		}

		/// <summary>
		/// This method is called any time a screen has been changed for the device.
		/// </summary>
		/// <param name="screenInterfaceType"></param>
		/// <param name="screenCultureInfo"></param>
		/// <param name="initializationParameters"></param>
		public void ShowScreen(Type screenInterfaceType, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters)
		{
			s_log.DebugFormat("ShowScreen -- Start; screenInterfaceType = {0}; screenCultureInfo = {1}; initializationParameters = {2}", screenInterfaceType, screenCultureInfo, initializationParameters);
			OnNewScreenForDevice(screenInterfaceType, screenCultureInfo, initializationParameters);
			s_log.DebugFormat("ShowScreen -- Done");
		}

		/// <summary/>
		public void FinishSession()
		{
			s_log.Debug("Finish -- Start");
			OnFinished();
			s_log.Debug("Finish -- Done");
		}

		/// <summary/>
		public void ProcessUnhandledException(FensanixException exception)
		{
			s_log.Debug("ProcessUnhandledException -- Start");
			OnUnhandledException(exception);
			s_log.Debug("ProcessUnhandledException -- Done");
		}

		/// <summary/>
		private void OnNewScreenForDevice(Type screenInterfaceType, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters)
		{
			s_log.Debug("OnNewScreenForDevice -- Start");

			//Raise an event for subscribers
			EventHandler<NewScreenForDeviceEventArgs> handler = m_newScreenForDevice;
			if (handler == null)
			{
				s_log.Debug("OnNewScreenForDevice -- No subscribers => Nothing to do");
				return;
			}

			// With no subscribers the screen request is only logged and then dropped.
			NewScreenForDeviceEventArgs e = new NewScreenForDeviceEventArgs(screenInterfaceType, screenCultureInfo, initializationParameters);
			handler(this, e);

			s_log.Debug("OnNewScreenForDevice -- Done");
		}

		/// <summary>
		/// Notify subscribers the driver has finished.
		/// </summary>
		private void OnFinished()
		{
			s_log.Debug("OnFinished -- Start");

			EventHandler<EventArgs> handler = m_finished;
			if (handler == null)
			{
				s_log.Debug("OnFinished -- No subscribers => Nothing to do");
				return;
			}

			// Finished carries no data; subscribers identify the session from the sender.
			handler(this, EventArgs.Empty);

			s_log.Debug("OnFinished -- Done");
		}

		/// <summary/>
		private void OnUnhandledException(FensanixException exception)
		{
			s_log.Debug("OnUnhandledException -- Start");

			EventHandler<UnhandledExceptionEventArgs> handler = m_unhandledException;
			if (handler == null)
			{
				s_log.Debug("OnUnhandledException -- No subscribers => Nothing to do");
				return;
			}

			// The exception is wrapped in the standard args, so handlers see it as an object in
			// ExceptionObject.
			UnhandledExceptionEventArgs e = new UnhandledExceptionEventArgs(exception, false);
			handler(this, e);

			s_log.Debug("OnUnhandledException -- Done");
		}
	}
}
