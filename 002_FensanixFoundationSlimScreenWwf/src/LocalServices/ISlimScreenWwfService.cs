using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Fensanix.Foundation.Messages;
using Fensanix.Foundation.Wwf;

namespace Fensanix.Foundation.SlimScreen.Wwf.LocalServices
{
	///<summary>
	/// This interface is used as a communication entry point between the SlimScreen WWF Services and SlimScreen Wwf layers.
	///</summary>
	///<seealso cref="SlimScreenWwfServiceG2"/>
	public interface ISlimScreenWwfService
	{
		///<summary>
		/// Shows the specified screen on the mobile device.
		/// The interface type of the screen must inherit from IScreenInterface which
		/// can be done explicitly via an interfaceType : IScreenInterface specification. 
		///</summary>
		///<param name="screenInterface">Interface type of the screen.</param>
		///<param name="screenCultureInfo">The exact culture the screen should be displayed in</param>
		///<param name="initializationParameters">The input parameters for the screen initialization.</param>
		void ShowScreen(Type screenInterface, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters);

		///<summary>
		/// Used to get the device type of the device that is interacting with this session.
		/// A typical application use is to call this from another service to get the device type so that service can
		/// use it to setup other services based on the device type. After the device type has been accessed the architecture
		/// will also by default try to dispose the service instance.
		///</summary>
		///<returns>The device type.</returns>
		string GetSessionDeviceType();

		///<summary>
		/// Used to get the device instance id of the device that is interacting with this session.
		///</summary>
		///<returns>The device instance id.</returns>
		string GetSessionDeviceInstanceId();
	}
}
