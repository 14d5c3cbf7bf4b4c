/*
 * Ties device sessions to workflow instances. GetDriver asks the type provider for the workflow
 * type of a device, creates an unstarted instance and keeps a SessionDriver for it in a map keyed
 * by instance id. Calls from the slim screen service and the runtime arrive with only that id, so
 * each looks the driver up in the map. Screen requests are forwarded to the driver. When the
 * workflow completes or terminates, its driver is removed and told to finish or to handle the
 * exception. The internal methods start, abort or send a reply into an instance by its id.
 */
using System;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Wwf.LocalServices;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.SlimScreen.Wwf.LocalServices;

namespace Fensanix.Foundation.SlimScreen.Wwf
{
    /// <summary>
    /// Responsible for managing the <see cref="SessionDriver"/>s of a <see cref="WwfSlimScreenService"/>.
    /// </summary>
    public class SessionDriverManager : ISessionDriverProvider, ISlimScreenWwfServiceSink
	{
		#region Private fields

        private static readonly ILog s_log = LogProvider.GetLogger( MethodBase.GetCurrentMethod( ).DeclaringType );

        /// <summary>
        /// These four are held from construction on; the constructor rejects null for each of them.
        /// </summary>
        private SlimScreenWwfService         m_slimScreenWwfService;
		private MessageService               m_messageService;
        private WorkflowRuntime              m_workflowRuntime;
        private IWorkflowTypeProvider        m_workflowTypeProvider;

        /// <summary>
        /// Maps a workflow instance id to the driver of its device session until the workflow
        /// completes or terminates. Every access locks it, as runtime threads share it.
        /// </summary>
        private Dictionary< Guid, SessionDriver > m_drivers = new Dictionary< Guid, SessionDriver >( );

		#endregion

		#region Constructors

        /// <summary>
		/// Instantiates a new <see cref="SessionDriverManager"/> instance.
		/// </summary>
		/// <param name="workflowRuntime">The workflow runtime.</param>
		/// <param name="slimScreenWwfService">The slim screen service.</param>
		/// <param name="messageService">The message service.</param>
		public SessionDriverManager( WorkflowRuntime workflowRuntime, SlimScreenWwfService slimScreenWwfService, MessageService messageService, IWorkflowTypeProvider workflowTypeProvider )
		{
			s_log.Debug( ".ctor -- Start" );

            Validate.IsNotNull( slimScreenWwfService, "slimScreenWwfService" );
            Validate.IsNotNull( messageService, "messageService" );
			Validate.IsNotNull( workflowRuntime, "workflowRuntime" );
            Validate.IsNotNull( workflowTypeProvider, "workflowTypeProvider" );

			// Store the references, and set the callbacks
            m_slimScreenWwfService = slimScreenWwfService;
            // Registering as the sink makes this manager the receiver of the service's ShowScreen
            // and device lookups, which it answers through the driver map.
            m_slimScreenWwfService.Sink = this;
            m_messageService = messageService;
            m_workflowRuntime = workflowRuntime;
            m_workflowTypeProvider = workflowTypeProvider;

			// Hook up events
			m_messageService.NewMessageForWorld  += new EventHandler< MessageServiceEventArgs >( m_messageService_NewMessageForWorld );
			
            //Workflow completion and termination
            m_workflowRuntime.WorkflowCompleted += new EventHandler< WorkflowCompletedEventArgs  >( m_workflowRuntime_WorkflowCompleted  );
			// Without these two handlers, ended workflows would keep their drivers in the map, and
			// their sessions would never be finished or told of a failure.
			m_workflowRuntime.WorkflowTerminated += new EventHandler< WorkflowTerminatedEventArgs >( m_workflowRuntime_WorkflowTerminated );
			
			s_log.Debug( ".ctor -- Done" );
		}
		
		#endregion

        #region ISessionDriverProvider Members

        /// <summary>
        /// Gets a <see cref="ISessionDriver"/> instance for a given type of device.
        /// </summary>
        /// <param name="deviceType">The type of the device.</param>
        /// <param name="deviceInstanceId">The device instance ID.</param>
        /// <returns>A session driver that can be used to interact with an initiated session.</returns>
        public ISessionDriver GetDriver( string deviceType, string deviceInstanceId )
        {
            // Both ids must be non-empty; they select the workflow type and are kept on the driver
            // for later lookups.
            Validate.IsNotNullOrEmpty( deviceType, "deviceType" );
            Validate.IsNotNullOrEmpty( deviceInstanceId, "deviceInstanceId" );
            
            s_log.DebugFormat( "GetDriver -- deviceType = {0}; deviceInstanceId = {1}", deviceType, deviceInstanceId );
                        
            Type workflowType = m_workflowTypeProvider.GetWorkflowType( deviceType, deviceInstanceId );
            
            // A provider that knows no workflow for this device yields null, which becomes a
            // FensanixException rather than a failed CreateWorkflow call.
            if ( workflowType == null )
            {
                throw new FensanixException( FensanixErrors.FailedToDetermineWorkflowType( s_log, deviceType, deviceInstanceId ) );
            }

            s_log.DebugFormat( "GetDriver -- Workflow type to launch = {0}", workflowType );
                        
            // CreateWorkflow only creates the instance; it does not run until
            // StartWorkflowInstance calls Start on it.
            WorkflowInstance instance = m_workflowRuntime.CreateWorkflow( workflowType );
            
            Guid workflowId = instance.InstanceId;

            s_log.DebugFormat( "GetDriver -- Workflow instance created, workflow id = {0}", workflowId );

            SessionDriver driver = new SessionDriver( this, workflowId, deviceType, deviceInstanceId );

            // The driver is in the map before it is returned, so an instance started after this
            // call finds its driver when it ends. Dictionary.Add throws on a repeated id.
            lock ( m_drivers )
            {
                m_drivers.Add( workflowId, driver );
            }

            s_log.Debug( "GetDriver -- Done, about to return driver instance" );

            return driver;
        }
		
		#endregion

        #region ISlimScreenWwfServiceSink Members

        /// <summary>
        /// Forwards a screen request from the workflow to its device session. An id with no driver,
        /// for example one whose workflow has already ended, is logged as a warning and ignored.
        /// </summary>
        public void ShowScreen( Guid workflowId, Type screenInterface, CultureInfo screenCultureInfo, ReadOnlyCollection< Parameter > initializationParameters )
        {
            s_log.Debug( "ShowScreen -- Start" );

            SessionDriver sessionDriver = FindSessionDriver( workflowId );

            if ( sessionDriver == null )
            {
                s_log.WarnFormat( "ShowScreen -- No driver found for workflow instance {0}", workflowId );
                
                return;
            }

            sessionDriver.ShowScreen( screenInterface, screenCultureInfo, initializationParameters );

            s_log.Debug( "ShowScreen -- Done" );
        }

        /// <summary>
        /// Gets the type of the device that belongs to a certain workflow instance.
        /// </summary>
        /// <param name="workflowId">The <see cref="Guid"/>-based ID of the workflow instance.</param>
        /// <returns>The type of the device.</returns>
        public string GetSessionDeviceType( Guid workflowId )
        {
            s_log.Debug( "GetSessionDeviceType -- Start" );

            SessionDriver sessionDriver = FindSessionDriver( workflowId );

            if ( sessionDriver == null )
            {
                s_log.WarnFormat( "GetSessionDeviceType -- No driver found for workflow instance {0}", workflowId );

                return null;
            }

            string deviceType = sessionDriver.DeviceType;

            s_log.Debug( "GetSessionDeviceType -- Done" );

            return deviceType;
        }

        /// <summary>
        /// Gets the unique ID of the device that belongs to a certain workflow instance.
        /// </summary>
        /// <param name="workflowId">The <see cref="Guid"/>-based ID of the workflow instance.</param>
        /// <returns>An string-based device ID.</returns>
        public string GetSessionDeviceInstanceId( Guid workflowId )
        {
            s_log.Debug( "GetSessionDeviceInstanceId -- Start" );

            SessionDriver sessionDriver = FindSessionDriver( workflowId );

            if ( sessionDriver == null )
            {
                s_log.WarnFormat( "GetSessionDeviceInstanceId -- No driver found for workflow instance {0}", workflowId );

                return null;
            }

            string deviceInstanceId = sessionDriver.DeviceInstanceId;

            s_log.Debug( "GetSessionDeviceInstanceId -- Done" );

            return deviceInstanceId;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Starts an instance created by GetDriver. A null result from the runtime becomes a
        /// FensanixException, so a wrong id fails here with a Fensanix error.
        /// </summary>
        internal void StartWorkflowInstance( Guid instanceId )
        {
            s_log.DebugFormat( "StartWorkflowInstance -- instanceId = {0}", instanceId );

            WorkflowInstance instance = m_workflowRuntime.GetWorkflow( instanceId );

            if ( instance == null )
            {
                throw new FensanixException( FensanixErrors.UnknownWorkflowInstanceId( s_log, instanceId ) );
            }

            s_log.Debug( "StartWorkflowInstance -- About to start instance" );

            instance.Start( );

            s_log.Debug( "StartWorkflowInstance -- Done" );
        }

        /// <summary>
        /// Abort in the workflow runtime discards the instance's in-memory state back to its last
        /// persisted point.
        /// </summary>
        internal void AbortWorkflowInstance( Guid instanceId )
        {
            WorkflowInstance instance = m_workflowRuntime.GetWorkflow( instanceId );

            instance.Abort( );
        }

        /// <summary>
        /// Hands a reply from the device back to the workflow instance through the message service;
        /// the manager itself keeps no reply state.
        /// </summary>
        internal void ProcessScreenReply( Guid workflowId, Message message )
        {
            s_log.DebugFormat( "ProcessScreenReply -- workflowId = {0}", workflowId );

            m_messageService.SendMessageToWorkflow( workflowId, message );

            s_log.Debug( "ProcessScreenReply -- Done" );
        }

        #endregion

        #region Session-wide event handlers

        /// <summary>
        /// Only logs; messages meant for the world are not routed to any driver here.
        /// </summary>
        private void m_messageService_NewMessageForWorld( object sender, MessageServiceEventArgs e )
        {
            s_log.DebugFormat("m_messageService_NewMessageForWorld");
        }
        
        
        /// <summary>
        /// Takes the driver out of the map first, so later lookups for this id return null, then
        /// wraps the runtime's exception in a FensanixException for the driver.
        /// </summary>
        private void m_workflowRuntime_WorkflowTerminated( object sender, WorkflowTerminatedEventArgs e )
		{
			Validate.IsNotNull( e, "e" );

            s_log.Debug( "m_workflowRuntime_WorkflowTerminated -- Start" );

            Guid workflowId = e.WorkflowInstance.InstanceId;

			SessionDriver sessionDriver = TakeSessionDriver( workflowId );
			
			if ( sessionDriver == null )
			{
                s_log.WarnFormat( "m_workflowRuntime_WorkflowTerminated -- No driver found for workflow instance {0}", workflowId );
                
                return;
            }
            
            FensanixException ex = new FensanixException( FensanixErrors.UnhandledExceptionInWorkflow( s_log ), e.Exception );

            sessionDriver.ProcessUnhandledException( ex );
            
            s_log.Debug( "m_workflowRuntime_WorkflowTerminated -- Done" );
		}

        /// <summary>
        /// Removes the driver of a finished workflow and lets it end its session; a missing driver
        /// is only logged.
        /// </summary>
        private void m_workflowRuntime_WorkflowCompleted( object sender, WorkflowCompletedEventArgs e )
        {
			Validate.IsNotNull( e, "e" );

            s_log.Debug( "m_workflowRuntime_WorkflowCompleted -- Start" );

            Guid workflowId = e.WorkflowInstance.InstanceId;

			SessionDriver sessionDriver = TakeSessionDriver( workflowId );
			
			if ( sessionDriver == null )
			{
                s_log.WarnFormat( "m_workflowRuntime_WorkflowCompleted -- No driver found for workflow instance {0}", workflowId );
                
                return;
            }

            sessionDriver.FinishSession( );

            s_log.Debug( "m_workflowRuntime_WorkflowCompleted -- Done" );
        }
		
		#endregion

        #region Private methods

        private SessionDriver FindSessionDriver( Guid workflowId )
        {
            SessionDriver result = null;

            // The lock keeps runtime threads from adding or removing drivers while this reads; an
            // absent id yields null.
            lock ( m_drivers )
            {
                if ( m_drivers.TryGetValue( workflowId, out result ) )
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the driver of a workflow that has ended from the map and returns it, or null
        /// when the map does not hold one.
        /// </summary>
        private SessionDriver TakeSessionDriver( Guid workflowId )
        {
            SessionDriver result;

            lock ( m_drivers )
            {
                // Lookup and removal share one lock, so two calls for the same id cannot both
                // receive the driver; TryGetValue leaves result null when the id is absent.
                if ( m_drivers.TryGetValue( workflowId, out result ) )
                {
                    m_drivers.Remove( workflowId );
                }
            }

            return result;
        }

        #endregion
    }
}
