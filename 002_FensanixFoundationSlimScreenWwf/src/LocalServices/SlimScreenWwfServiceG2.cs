using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reflection;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf;
using Fensanix.Foundation.Workflows;
using Fensanix.Foundation.Workflows.Wwf;

namespace Fensanix.Foundation.SlimScreen.Wwf.LocalServices
{
	/// <summary>
	/// Non default workflow service used for lift/move interaction.
	/// Designed to be used from SlimScreenWwfLocalService (G2).
	/// </summary>
	///<remarks>
	/// <para>
	/// This local service provides methods that can only be called from within a workflow.
	/// Specifically the workflow service will call WorkflowInstanceBase.Create(string).
	/// Therefore this service has to be create at top-level flow which will be used
	/// when createing session (by SessionDriverManager.CreateSession).
	/// </para>
	///</remarks>
	///<seealso cref="Fensanix.Foundation.SlimScreen.LocalServices.SlimScreenLocalServiceG2"/>
	public partial class SlimScreenWwfServiceG2 : WorkflowService, ISlimScreenWwfService
	{
		#region Members
		private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		#region Construction

		#endregion

		#region Public
		///<summary>
		/// Creates a new flow instance in an environment provided by the current flow.
		///</summary>
		/// <param name="flowName">The file name of the flow (including extension from ExtensionFormatFile: G2G2 xoml).</param>
		///<returns>The new flow instance.</returns>
		public WorkflowInstanceBase Create(string flowName)
		{
			// The runtime manager must already be set before any workflow calls this service.
			Validate.IsNotNull(m_runtimeManager, "m_runtimeManager");

			//Find the running session
			Guid id = System.Workflow.Runtime.WorkflowEnvironment.WorkflowInstanceId;
			// An id unknown to the runtime manager means the call did not come from a managed
			// flow, which is treated as an error.
			WorkflowInstanceWwf runningSession = m_runtimeManager.GetWorkflowInstance(id);
			if (runningSession == null)
			{
				throw new FensanixException(FensanixErrors.UnknownWorkflowInstanceId(s_log, id));
			}

			//ask a WorkflowInstanceWwf instance, to create a flow instance for us with the correct environment and everything
			return runningSession.Create(flowName);
		}

		private Session GetSession()
		{
			Validate.IsNotNull(m_runtimeManager, "m_runtimeManager");

			//Find the running session
			Guid id = System.Workflow.Runtime.WorkflowEnvironment.WorkflowInstanceId;
			WorkflowInstanceWwf runningSession = m_runtimeManager.GetWorkflowInstance(id);
			if (runningSession == null)
			{
				throw new FensanixException(FensanixErrors.UnknownWorkflowInstanceId(s_log, id));
			}

			//Find session
			Session session = runningSession.GetScopeParameter("Session") as Session;
			Validate.IsNotNull(session, "session");
			return session;
		}
		#endregion

		#region ISlimScreenWwfService Members
		///<summary>
		/// ISlimScreenWwfService member.
		/// Shows the specified screen on the mobile device.
		///</summary>
		///<param name="screenInterface"></param>
		///<param name="screenCultureInfo"></param>
		///<param name="initializationParameters"></param>
		public void ShowScreen(Type screenInterface, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters)
		{
			Session session = GetSession();
			// The screen request is forwarded to the session of the calling flow, not to any other
			// device.
			session.ShowScreen(screenInterface, screenCultureInfo, initializationParameters);
		}

		///<summary>
		/// ISlimScreenWwfService member.
		/// Used to get the device instance id of the device that is interacting with this session.
		///</summary>
		///<returns>The device instance id.</returns>
		public string GetSessionDeviceInstanceId()
		{
			Session session = GetSession();
			return session.DeviceInstanceId;
		}
		#endregion
	}
}
