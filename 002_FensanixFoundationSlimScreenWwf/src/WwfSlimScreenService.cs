/*
 * Builds and wires the workflow side of the slim screen service. The constructor only stores its
 * arguments. Start creates the workflow runtime and adds caller-supplied runtime services. It then
 * creates the message and slim screen services and registers them, along with any caller-supplied
 * local services, with an ExternalDataExchangeService. Last, it builds the SessionDriverManager
 * and an instance of the given session manager type, and starts it. Dispose releases the session
 * manager and then the runtime.
 */
using System;
using System.Reflection;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Reflection;
using Fensanix.Foundation.Wwf.LocalServices;
using Fensanix.Foundation.SlimScreen.Wwf.LocalServices;
using Fensanix.Foundation.SlimScreen;

namespace Fensanix.Foundation.SlimScreen.Wwf
{
	/// <summary>
	/// Slim screen service implementation using Wwf. 
    /// Handles the wiring of the service and initial configuration.
	/// </summary>
    public class WwfSlimScreenService : IDisposable
	{
		#region ILog

        private static readonly ILog s_log = LogProvider.GetLogger( MethodBase.GetCurrentMethod( ).DeclaringType );
	
		#endregion

        #region Private fields

		private WorkflowRuntime          m_workflowRuntime;
        private SlimScreenWwfService     m_slimScreenWwfService;
        private MessageService           m_messageService;
        private SessionDriverManager     m_sessionDriverManager;
        private ExternalDataExchangeService m_externalDataExchangeService;
        private ISessionManager          m_sessionManager;
        private IWorkflowTypeProvider    m_workflowTypeProvider;
        
        /// <summary>
        /// Local services are registered with the ExternalDataExchangeService in Start, while the
        /// plain services go straight to the workflow runtime; either array may be null.
        /// </summary>
        private object[]                 m_localServices;
        private object[]                 m_services;

		/// <summary>
		/// Created in Start through Activator, with the SessionDriverManager as its only
		/// constructor argument, so the type needs a matching public constructor and must implement
		/// ISessionManager.
		/// </summary>
		private Type m_sessionManagerType;

		#endregion

		#region Constructors

        /// <summary>
		/// Instantiates a new <see cref="WwfSlimScreenService"/> instance.
        /// </summary>
        public WwfSlimScreenService( IWorkflowTypeProvider workflowTypeProvider, Type sessionManagerType )
            : this( workflowTypeProvider, sessionManagerType, null )
                      
		{
        }

        /// <summary>
		/// Instantiates a new <see cref="WwfSlimScreenService"/> instance.
        /// </summary>
        public WwfSlimScreenService( IWorkflowTypeProvider workflowTypeProvider, Type sessionManagerType, object[] localServices )
            : this( workflowTypeProvider, sessionManagerType, localServices, null )
        {
        }

        /// <summary>
        /// Only the type provider is checked here; a null session manager type surfaces as an
        /// exception from Activator in Start.
        /// </summary>
        public WwfSlimScreenService( IWorkflowTypeProvider workflowTypeProvider, Type sessionManagerType, object[] localServices, object[] services )
		{
            Validate.IsNotNull( workflowTypeProvider, "workflowTypeProvider" );

            m_workflowTypeProvider = workflowTypeProvider;
			m_sessionManagerType = sessionManagerType;
            m_localServices      = localServices;
            m_services           = services;
		}

		#endregion
        
        #region Public methods

        /// <summary>
        /// Must run before the properties return anything; each call builds a new runtime and a new
        /// set of services.
        /// </summary>
        public void Start( )
        {
            s_log.Debug( "Start -- Start -- About to pre-load assemblies" );

            // Pre-load the current assembly, as the WWF plug-in mechanism doesn't work well with
            // WWF services without an explicit load
            ReflectionHelper.LoadAssembly( this.GetType( ).Assembly.GetName( false ), true );
            
            s_log.Debug( "Start -- Assemblies loaded -- About to instantiate WorkflowRuntime" );

            // Instantiate the workflow runtime
            m_workflowRuntime = new WorkflowRuntime( );
            
            s_log.Debug( " Start -- WorkflowRuntime instantiated -- About to link the services to the workflow runtime" );

            // Link it to the provided custom services
            if ( m_services != null )
            {
                // This counter only feeds the n-of-total log text.
                int i = 1;
                foreach ( object service in m_services )
                {
                    s_log.DebugFormat( "Start -- Loading service {0}/{1}", i, m_services.Length );
                    i++;

                    m_workflowRuntime.AddService( service );
                    
                    s_log.Debug( "Start -- Loaded service" );
                }
            }
            else
            {
                s_log.Debug( "Start -- No additional services need to be loaded" );
            }

            s_log.Debug( "Start -- Services linked -- About to instantiate SlimScreenWwfService" );

            // Instantiate the WWF slim screen service
            m_slimScreenWwfService = new SlimScreenWwfService( );

            s_log.Debug( "Start -- SlimScreenWwfService instantiated -- About to instantiate MessageService" );

            // Instantiate the message service
            m_messageService = new MessageService( );

            s_log.Debug( "Start -- MessageService instantiated -- About to instantiate ExternalDataExchangeService" );
                        
            // Create an external data exchange service instance that will be linked to the workflow runtime
            // This results in stability issues in the WWF 3.5 runtime, but no matter what I tried, this is necessary
            // in order to have dynamic AND static property bindings set up.
            m_externalDataExchangeService = new ExternalDataExchangeService( );

            s_log.Debug( "Start -- ExternalDataExchangeService instantiated -- About to link default services" );


            // Set up the services
            m_workflowRuntime.AddService( m_externalDataExchangeService );
            m_externalDataExchangeService.AddService( m_messageService );
            m_externalDataExchangeService.AddService( m_slimScreenWwfService );

            // Link it to the provided custom local services
            if ( m_localServices != null )
            {
                int i = 1;
                foreach ( object service in m_localServices )
                {
                    s_log.DebugFormat( "Start -- Loading local service {0}/{1}", i, m_localServices.Length );
                    i++;

                    m_externalDataExchangeService.AddService( service );
                    
                    s_log.Debug( "Start -- Loaded local service" );
                }
            }
            else
            {
                s_log.Debug( "Start -- No additional local services need to be loaded" );
            }

            s_log.Debug( "Start -- Local services linked -- About to instantiate SessionDriverManager" );

            // Instantiate a session driver manager
            m_sessionDriverManager = new SessionDriverManager( m_workflowRuntime, m_slimScreenWwfService, m_messageService, m_workflowTypeProvider );

            s_log.Debug( "Start -- SessionDriverManager instantiated -- About to instantiate SessionManager" );

            // Instantiate the session manager
            m_sessionManager = ( ISessionManager )Activator.CreateInstance( m_sessionManagerType, m_sessionDriverManager );

            s_log.Debug( "Start -- SessionManager instantiated" );

            s_log.Debug( "Start -- About to start SessionManager" );

            // Start the session manager
            m_sessionManager.Start( );

            s_log.Debug( "Start -- Done" );
        }

        /// <summary>
        /// Null until Start has run.
        /// </summary>
        public ISessionManager SessionManager
        {
            get
            {
                return m_sessionManager;
            }
        }

        /// <summary>
        /// Null until Start has run; exposes the manager that holds the driver map.
        /// </summary>
        public SessionDriverManager SessionDriverManager
        {
            get
            {
                return m_sessionDriverManager;
            }
        }

		#endregion

        #region IDisposable Members

        /// <summary>
        /// Suppressing finalization after a full dispose keeps the finalizer from running
        /// Dispose(false) later.
        /// </summary>
        public void Dispose( )
        {
            Dispose( true );

            GC.SuppressFinalize( this );
        }

        ~WwfSlimScreenService( )
        {
            Dispose( false );
        }

        /// <summary>
        /// From the finalizer nothing is released, as the session manager and runtime may already
        /// be finalized themselves. Otherwise the session manager goes first, before the runtime,
        /// and each field is nulled so that a second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose( Boolean disposing )
        {
            if ( disposing == false )
                return;

            if ( m_sessionManager != null )
            {
                m_sessionManager.Dispose( );
                m_sessionManager = null;
            }

            if ( m_workflowRuntime != null )
            {
                m_workflowRuntime.Dispose( );
                m_workflowRuntime = null;
            }
        }

        #endregion
    }
}
