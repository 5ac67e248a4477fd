using System;

/// <summary>
/// Inverse DCT of the JPEG reader: dequantizes a block of coefficients (natural order, row stride
/// 8) and writes the component's output block, of the component's scaled size, into its plane.
/// </summary>
sealed class McuWriter
{
    private readonly JpegImageReader reader;
    // Per component: C(u) cos((2x+1)u pi / 2N) / 2 for x < N and u < 8, at x * 8 + u; rows then columns.
    private double[][] columnBasis;
    private double[][] rowBasis;

    internal McuWriter(JpegImageReader reader)
    {
        this.reader = reader;
    }

    /// <summary>Builds the cosine tables for the output block sizes the components have at the start of output.</summary>
    internal void BuildCosineTables(JpegImageReader source)
    {
        ComponentInfo[] components = source.components;
        columnBasis = new double[components.Length][];
        rowBasis = new double[components.Length][];
        for (int i = 0; i < components.Length; i++)
        {
            if (components[i] == null)
                continue;
            columnBasis[i] = Basis(components[i].MaxHorizontalSampling);
            rowBasis[i] = Basis(components[i].MaxVerticalSampling);
        }
    }

    /// <summary>Decodes one block of the given component into the plane at (x, y).</summary>
    internal void DecodeBlock(int component, short[] coefficients, sbyte[][] plane, int x, int y)
    {
        ComponentInfo info = reader.components[component];
        short[] quant = info.QuantTable;
        int width = info.MaxHorizontalSampling;
        int height = info.MaxVerticalSampling;
        // Coefficients span the coded block size, at most 8; larger output blocks upsample.
        int size = Math.Min(reader.mcuWidth, 8);
        int us = Math.Min(size, width);
        int vs = Math.Min(size, height);
        double[] cx = columnBasis[component];
        double[] cy = rowBasis[component];
        double[] rows = new double[vs * width];
        // Rows first: each coefficient row becomes width samples.
        for (int v = 0; v < vs; v++)
        {
            for (int col = 0; col < width; col++)
            {
                double sum = 0;
                for (int u = 0; u < us; u++)
                {
                    int k = v * 8 + u;
                    if (coefficients[k] != 0)
                        sum += coefficients[k] * quant[k] * cx[col * 8 + u];
                }
                rows[v * width + col] = sum;
            }
        }
        for (int row = 0; row < height; row++)
        {
            sbyte[] line = plane[y + row];
            for (int col = 0; col < width; col++)
            {
                double sum = 0;
                for (int v = 0; v < vs; v++)
                    sum += rows[v * width + col] * cy[row * 8 + v];
                // Level shift by 128, then clamp to a byte.
                int value = (int)Math.Round(sum) + 128;
                line[x + col] = (sbyte)(value < 0 ? 0 : value > 255 ? 255 : value);
            }
        }
    }

    private static double[] Basis(int n)
    {
        double[] basis = new double[n * 8];
        for (int x = 0; x < n; x++)
            for (int u = 0; u < 8; u++)
                basis[x * 8 + u] = (u == 0 ? Math.Sqrt(0.5) : 1.0) * Math.Cos((2 * x + 1) * u * Math.PI / (2.0 * n)) / 2.0;
        return basis;
    }
}
