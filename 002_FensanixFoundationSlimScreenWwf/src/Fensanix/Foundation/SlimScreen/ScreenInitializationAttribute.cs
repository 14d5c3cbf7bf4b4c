using System;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// Marks a property of a screen interface that is a parameter the screen is shown with.
	///</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ScreenInitializationAttribute : Attribute
	{
	}
}
