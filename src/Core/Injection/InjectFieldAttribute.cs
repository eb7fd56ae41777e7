using System;

namespace LoG.Core.Injection
{
	/// <summary>
	/// Marks a field or property, private or inherited ones included, that an injector fills.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectFieldAttribute : Zenject.InjectAttributeBase
	{
	}
}
