using System;
using System.Workflow.Runtime;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.Wwf.LocalServices
{
	/// <summary>
	/// Carries messages between the host and its workflows.
	/// </summary>
	public class MessageService : IMessageService
	{
		public event EventHandler<MessageServiceEventArgs> NewMessageForWorkflow;

		/// <summary>
		/// Raised when a workflow sends a message to the host.
		/// </summary>
		public event EventHandler<MessageServiceEventArgs> NewMessageForWorld;

		/// <summary>
		/// Hands the message to the workflow instance, which takes it in its waiting
		/// NewMessageForWorkflow handler.
		/// </summary>
		public void SendMessageToWorkflow(Guid workflowInstanceId, Message message)
		{
			EventHandler<MessageServiceEventArgs> handler = NewMessageForWorkflow;
			if (handler != null)
			{
				handler(null, new MessageServiceEventArgs(workflowInstanceId, message));
			}
		}

		public void SendMessageToWorld(Message message)
		{
			EventHandler<MessageServiceEventArgs> handler = NewMessageForWorld;
			if (handler != null)
			{
				handler(this, new MessageServiceEventArgs(WorkflowEnvironment.WorkflowInstanceId, message));
			}
		}
	}
}
