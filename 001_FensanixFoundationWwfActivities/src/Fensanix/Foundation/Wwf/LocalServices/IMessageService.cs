using System;
using System.Workflow.Activities;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.Wwf.LocalServices
{
    /// <summary>
    /// The interface that must be implemented by the message service.
    /// The contract describes the messages that can be exchanged between the host program and the service.
    /// 
    /// For more info see https://msdn.microsoft.com/en-us/library/ke7dhdb4.aspx
    /// </summary>
    [ExternalDataExchange]
    public interface IMessageService
    {
        /// <summary>
        /// An event that a workflow can register for and can then respond to a message from the host
        /// </summary>
        event EventHandler<MessageServiceEventArgs> NewMessageForWorkflow;

        /// <summary>
        /// A method that a workflow can invoke to send a message to the host
        /// </summary>
        /// <param name="message">The message to be sent from the workflow</param>
        void SendMessageToWorld(Message message);
    }
}
