using System;
using System.Workflow.Activities;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.Wwf.LocalServices
{
	/// <summary>
	/// A message for, or from, the workflow instance InstanceId.
	/// </summary>
	[Serializable]
	public class MessageServiceEventArgs : ExternalDataEventArgs
	{
		private readonly Message m_message;

		public MessageServiceEventArgs(Guid instanceId, Message message)
			: base(instanceId)
		{
			m_message = message;
		}

		public Message Message
		{
			get { return m_message; }
		}
	}
}
