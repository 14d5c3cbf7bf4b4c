using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.SlimScreen.Wwf.LocalServices
{
	///<summary>
	/// Takes the calls of the workflows' ISlimScreenWwfService, each with the id of the calling
	/// workflow instance.
	///</summary>
	public interface ISlimScreenWwfServiceSink
	{
		void ShowScreen(Guid workflowId, Type screenInterface, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters);

		string GetSessionDeviceType(Guid workflowId);

		string GetSessionDeviceInstanceId(Guid workflowId);
	}
}
