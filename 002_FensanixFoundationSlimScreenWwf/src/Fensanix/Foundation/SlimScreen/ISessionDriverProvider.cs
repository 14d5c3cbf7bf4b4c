namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// Makes a session driver for a device.
	///</summary>
	public interface ISessionDriverProvider
	{
		ISessionDriver GetDriver(string deviceType, string deviceInstanceId);
	}
}
