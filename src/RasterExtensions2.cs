using System;
using System.Runtime.CompilerServices;

internal static class RasterExtensions2
{
    [Configure]
    public static IMutableMeasurement OpenCursor(this IGridLayout2 target)
    {
        return new BufferForwarder(target);
    }

    public static void ReadAll(this IGridLayout2 target, [Borrowed] IMutableMeasurement source)
    {
        // The grid is borrowed from the source and disposed here even when a row assignment
        // throws.
        var grid = ((ISelfFactory<IMutableMeasurement>) source).CreateGrid(target.Top, target.Width, Alignment2.None);

        try
        {
            var scanline = AudioChunk.Create((IMeasurement) grid);

            // Rows are counted with target.Width, and each pass refills the same scanline before it is
            // handed to AssignRow.
            for (var row = 0; row < target.Width; row++)
            {
                grid.IndexOf(scanline);
                target.AssignRow(row, scanline);
            }
        }
        finally
        {
            grid.Dispose();
        }
    }
}
