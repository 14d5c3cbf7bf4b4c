using System;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// The host's part: connects devices to session drivers. It is made with the session driver
	/// provider as its one constructor argument.
	///</summary>
	public interface ISessionManager : IDisposable
	{
		void Start();
	}
}
