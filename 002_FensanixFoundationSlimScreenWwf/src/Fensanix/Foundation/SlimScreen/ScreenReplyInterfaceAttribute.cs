using System;

namespace Fensanix.Foundation.SlimScreen
{
	///<summary>
	/// Marks the property of a screen interface whose type is the interface of the screen's
	/// replies: each of its methods is a reply.
	///</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ScreenReplyInterfaceAttribute : Attribute
	{
	}
}
