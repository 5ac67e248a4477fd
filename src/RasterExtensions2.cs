using System;
using System.Runtime.CompilerServices;

internal static class RasterExtensions2
{
    [Configure]
    public static IMutableMeasurement OpenCursor(this IGridLayout2 a)
    {
        return new BufferForwarder(a);
    }

    public static void ReadAll(this IGridLayout2 a, [Borrowed] IMutableMeasurement b)
    {
        // The grid is borrowed from the source and disposed here even when a row assignment
        // throws.
        var c = ((ISelfFactory<IMutableMeasurement>) b).CreateGrid(a.Top, a.Width, Alignment2.None);

        try
        {
            var d = AudioChunk.Create((IMeasurement) c);

            // Rows are counted with a.Width, and each pass refills the same scanline before it is
            // handed to AssignRow.
            for (var e = 0; e < a.Width; e++)
            {
                c.IndexOf(d);
                a.AssignRow(e, d);
            }
        }
        finally
        {
            c.Dispose();
        }
    }
}
