using System;

namespace LoG
{
	/// <summary>
	/// Marks classes and methods that visual scripting may call.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
	public class BoltAttribute : Attribute
	{
	}
}
