using System;

/// <summary>
/// A texture made of layers of one size and format (see TextureBatch): a layer is read with
/// GetBuffer, and Bind pushes the layers inside the bounds to the device resources made from it.
/// </summary>
internal interface IScopeBlock : IScopeNode, IGridLayout, IToggleable, IDisposable
{
    /// <summary>The number of layers.</summary>
    int Depth { get; }

    SampleLevel GetBuffer(int z = 0);

    void Bind(CubeBounds bounds);
}
