/*
 * Marker attribute that carries no data and may only be applied to properties.
 */
using System;

#pragma warning disable 0162
#pragma warning disable 0429
#pragma warning disable 0219
#pragma warning disable 1591

#region Types

[AttributeUsage(AttributeTargets.Property)]
internal sealed class PropertyFlagAttribute : Attribute
{
    #region PropertyFlagAttribute()

    public PropertyFlagAttribute()
    {
    }

    #endregion
}


#endregion
