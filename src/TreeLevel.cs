using System;

/// <summary>One level of an ITree, as bound to a map view.</summary>
internal sealed class TreeLevel
{
}
