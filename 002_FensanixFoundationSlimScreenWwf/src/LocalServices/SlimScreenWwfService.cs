using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Workflow.Runtime;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.SlimScreen.Wwf.LocalServices
{
	///<summary>
	/// The ISlimScreenWwfService of the workflows: forwards each call, with the id of the calling
	/// workflow instance, to its Sink.
	///</summary>
	public class SlimScreenWwfService : ISlimScreenWwfService
	{
		public ISlimScreenWwfServiceSink Sink { get; set; }

		public void ShowScreen(Type screenInterface, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters)
		{
			Sink.ShowScreen(WorkflowEnvironment.WorkflowInstanceId, screenInterface, screenCultureInfo, initializationParameters);
		}

		public string GetSessionDeviceType()
		{
			return Sink.GetSessionDeviceType(WorkflowEnvironment.WorkflowInstanceId);
		}

		public string GetSessionDeviceInstanceId()
		{
			return Sink.GetSessionDeviceInstanceId(WorkflowEnvironment.WorkflowInstanceId);
		}
	}
}
