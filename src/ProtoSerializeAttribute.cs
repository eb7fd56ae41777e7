/*
 * Marker attribute with no members; it carries no data of its own.
 */
using System;

namespace LoG
{
	public class ProtoSerializeAttribute : Attribute
	{
	}
}
