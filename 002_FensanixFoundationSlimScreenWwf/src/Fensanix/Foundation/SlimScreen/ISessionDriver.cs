using System;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// Drives the session of one device: starts and stops it, takes the device's screen replies and
	/// reports the screens to show.
	///</summary>
	public interface ISessionDriver
	{
		string DeviceType { get; }

		string DeviceInstanceId { get; }

		event EventHandler<NewScreenForDeviceEventArgs> NewScreenForDevice;

		event EventHandler<EventArgs> Finished;

		event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

		void ProcessScreenReply(Message message);

		void Start();

		void Stop();
	}
}
