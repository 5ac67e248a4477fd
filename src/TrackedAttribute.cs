/*
 * Marker attribute for fields and properties that carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
internal sealed class TrackedAttribute : Attribute
{
	public TrackedAttribute()
	{
	}
}
