using System;

namespace Fensanix.Foundation.SlimScreen.Wwf
{
	///<summary>
	/// Tells which workflow runs the session of a device.
	///</summary>
	public interface IWorkflowTypeProvider
	{
		///<returns>The workflow type, or null when there is none for that device.</returns>
		Type GetWorkflowType(string deviceType, string deviceInstanceId);
	}
}
