using System;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// Marks a screen interface.
	///</summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class ScreenAttribute : Attribute
	{
	}
}
