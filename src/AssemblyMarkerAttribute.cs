/*
 * Empty marker attribute that may only be applied to an assembly.
 */
using System;

[System.AttributeUsage(System.AttributeTargets.Assembly)]
internal sealed class AssemblyMarkerAttribute : System.Attribute
{
}
