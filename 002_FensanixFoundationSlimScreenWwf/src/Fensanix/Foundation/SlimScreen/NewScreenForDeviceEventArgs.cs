/*
 * Describes a screen for a device to show: the screen's interface type, the culture to show it in
 * and the values it is started with. All three are fixed when the object is made.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Fensanix.Foundation.Messages;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// A screen to show on the device.
	///</summary>
	public class NewScreenForDeviceEventArgs : EventArgs
	{
		private readonly Type m_screenInterfaceType;
		private readonly CultureInfo m_screenCultureInfo;
		/// <summary>
		/// Read-only, so handlers can read the parameters but not add or remove them.
		/// </summary>
		private readonly ReadOnlyCollection<Parameter> m_initializationParameters;

		/// <summary>
		/// No argument is checked; null values are stored as given.
		/// </summary>
		public NewScreenForDeviceEventArgs(Type screenInterfaceType, CultureInfo screenCultureInfo, ReadOnlyCollection<Parameter> initializationParameters)
		{
			m_screenInterfaceType = screenInterfaceType;
			m_screenCultureInfo = screenCultureInfo;
			m_initializationParameters = initializationParameters;
		}

		public Type ScreenInterfaceType
		{
			get { return m_screenInterfaceType; }
		}

		public CultureInfo ScreenCultureInfo
		{
			get { return m_screenCultureInfo; }
		}

		/// <summary>
		/// The Parameter objects themselves are not read-only, so a handler can change their Value.
		/// </summary>
		public ReadOnlyCollection<Parameter> InitializationParameters
		{
			get { return m_initializationParameters; }
		}
	}
}
