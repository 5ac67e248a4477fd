/*
 * Converts one output row of three-byte pixels per call from a luma plane and two chroma planes
 * whose samples each cover two horizontally adjacent luma samples, using the lookup tables built
 * by the base class. When maxVSampling is 2, the first call of a pair computes two output rows
 * that share one chroma row: it returns the upper row and keeps the lower one in a swap buffer,
 * and the second call copies that row out. The returned index advances only after that second
 * call. Reset must be called before a new pass so the next call computes a fresh pair.
 */
using System;

sealed class BufferedRowConverter : ColorConverterBase
{
    /// <summary>
    /// Clamp table from the reader; every lookup adds 512 to luma plus the chroma offset, so
    /// negative sums still land inside it.
    /// </summary>
    private readonly int[] d_colors;
    private readonly sbyte[] d_swap_buffer;
    /// <summary>
    /// True between the two calls of a pair: set when the swap buffer is filled, cleared when it is
    /// copied out.
    /// </summary>
    private bool d_swap;
    /// <summary>
    /// Fixed at construction from maxVSampling == 2; selects the paired-row path in ConvertRows.
    /// </summary>
    private readonly bool d_use_swap_buffer;
    /// <summary>
    /// Number of bytes copied out of the swap buffer: pixelCount times outputChannels, while the
    /// conversion itself writes three bytes per pixel.
    /// </summary>
    private readonly int d_element_count;
    private readonly int d_sample_width;

    internal BufferedRowConverter(JpegImageReader context)
    {
        d_colors = context.clampTable;
        d_sample_width = context.pixelCount;
        d_element_count = context.pixelCount * context.outputChannels;
        d_use_swap_buffer = context.maxVSampling == 2;
        d_swap_buffer = d_use_swap_buffer ? new sbyte[d_element_count] : null;

        // Color space 2 gets the high-precision tables; every other value gets the standard ones.
        if (context.colorSpace == 2)
        {
            BuildColorTablesHighPrecision();
        }
        else
        {
            BuildColorTables();
        }
    }

    public override void Reset()
    {
        d_swap = false;
    }

    /// <summary>
    /// Returns the index to pass on the next call. In the paired path it is unchanged after the
    /// first call of a pair and one higher after the second; in the unpaired path it is one higher
    /// after every call. Example with paired rows: two calls with index 3 emit luma rows 6 and then
    /// 7 and return 3 and then 4.
    /// </summary>
    public override int ConvertRows(sbyte[][][] data_units, int mcu_column_index, sbyte[] image_data)
    {
        if (d_use_swap_buffer)
        {
            if (d_swap)
            {
                Array.Copy(d_swap_buffer, 0, image_data, 0, d_element_count);

                d_swap = false;
            }
            else
            {
                d_swap = true;

                // Luma rows 2i and 2i + 1 both use chroma row i; for example, index 3 reads luma
                // rows 6 and 7 with chroma row 3.
                int mcu_column = mcu_column_index * 2;
                int mcu_column_ = (mcu_column_index * 2) + 1;

                int row = 0, column = 0, image_index = 0, swap_index = 0;

                // Each pass handles two pixels: row indexes the chroma sample and column the first
                // of its two luma samples. For width 5 there are two passes and one leftover
                // pixel.
                for (int index1 = d_sample_width >> 1; index1 > 0; index1--)
                {
                    int u = data_units[1][mcu_column_index][row] & 0xff;
                    int v = data_units[2][mcu_column_index][row] & 0xff;

                    row++;

                    int red = RedFromCr[v];
                    // Addition binds before the shift, so both green terms, including the rounding
                    // constant stored in GreenFromCb, are summed before the 16 fraction bits are
                    // dropped.
                    int green = GreenFromCb[u] + GreenFromCr[v] >> 16;
                    int blue = BlueFromCb[u];
                    int luma = data_units[0][mcu_column][column] & 0xff;

                    // Example: luma 0 with a red offset of -179 reads entry 333.
                    image_data[image_index] = (sbyte)d_colors[512 + luma + red];
                    image_data[image_index + 1] = (sbyte)d_colors[512 + luma + green];
                    image_data[image_index + 2] = (sbyte)d_colors[512 + luma + blue];
                    
                    image_index += 3;

                    luma = data_units[0][mcu_column][column + 1] & 0xff;

                    image_data[image_index] = (sbyte)d_colors[512 + luma + red];
                    image_data[image_index + 1] = (sbyte)d_colors[512 + luma + green];
                    image_data[image_index + 2] = (sbyte)d_colors[512 + luma + blue];

                    image_index += 3;
                    luma = data_units[0][mcu_column_][column] & 0xff;

                    d_swap_buffer[swap_index] = (sbyte)d_colors[512 + luma + red];
                    d_swap_buffer[swap_index + 1] = (sbyte)d_colors[512 + luma + green];
                    d_swap_buffer[swap_index + 2] = (sbyte)d_colors[512 + luma + blue];

                    swap_index += 3;
                    luma = data_units[0][mcu_column_][column + 1] & 0xff;

                    d_swap_buffer[swap_index] = (sbyte)d_colors[512 + luma + red];
                    d_swap_buffer[swap_index + 1] = (sbyte)d_colors[512 + luma + green];
                    d_swap_buffer[swap_index + 2] = (sbyte)d_colors[512 + luma + blue];
                    
                    swap_index += 3;
                    column += 2;
                }

                // With an odd width, the last chroma sample pairs with a single luma sample in
                // each row; that pixel is written to both the output row and the swap row.
                if ((d_sample_width & 1) != 0)
                {
                    int u = data_units[1][mcu_column_index][row] & 0xff;
                    int v = data_units[2][mcu_column_index][row] & 0xff;

                    int red = RedFromCr[v];
                    int green = GreenFromCb[u] + GreenFromCr[v] >> 16;
                    int blue = BlueFromCb[u];
                    int luma = data_units[0][mcu_column][column] & 0xff;

                    image_data[image_index] = (sbyte)d_colors[512 + luma + red];
                    image_data[image_index + 1] = (sbyte)d_colors[512 + luma + green];
                    image_data[image_index + 2] = (sbyte)d_colors[512 + luma + blue];

                    luma = data_units[0][mcu_column_][column] & 0xff;

                    d_swap_buffer[swap_index] = (sbyte)d_colors[512 + luma + red];
                    d_swap_buffer[swap_index + 1] = (sbyte)d_colors[512 + luma + green];
                    d_swap_buffer[swap_index + 2] = (sbyte)d_colors[512 + luma + blue];
                }
            }

            // The caller moves to the next chroma row only after the lower row has been copied
            // out.
            if (!d_swap)
            {
                mcu_column_index++;
            }
        }
        else
        {
            int image_index = 0, row = 0, column = 0;

            // Unpaired path: one row per call, with luma and chroma read from the same row index;
            // here image_index walks the luma samples and column walks the output bytes.
            for (int index = d_sample_width >> 1; index > 0; index--)
            {
                int u = data_units[1][mcu_column_index][row] & 0xff;
                int v = data_units[2][mcu_column_index][row] & 0xff;

                row++;

                int red = RedFromCr[v];
                int green = GreenFromCb[u] + GreenFromCr[v] >> 16;
                int blue = BlueFromCb[u];
                int luma = data_units[0][mcu_column_index][image_index++] & 0xff;

                image_data[column] = (sbyte)d_colors[512 + luma + red];
                image_data[column + 1] = (sbyte)d_colors[512 + luma + green];
                image_data[column + 2] = (sbyte)d_colors[512 + luma + blue];

                column += 3;

                luma = data_units[0][mcu_column_index][image_index++] & 0xff;

                image_data[column] = (sbyte)d_colors[512 + luma + red];
                image_data[column + 1] = (sbyte)d_colors[512 + luma + green];
                image_data[column + 2] = (sbyte)d_colors[512 + luma + blue];

                column += 3;
            }

            // Last pixel of an odd width, using the chroma sample that follows the paired ones.
            if ((d_sample_width & 1) != 0)
            {
                int luma = data_units[0][mcu_column_index][image_index] & 0xff;
                int u = data_units[1][mcu_column_index][row] & 0xff;
                int v = data_units[2][mcu_column_index][row] & 0xff;

                image_data[column] = (sbyte)d_colors[512 + luma + RedFromCr[v]];
                image_data[column + 1] = (sbyte)d_colors[512 + luma + (GreenFromCb[u] + GreenFromCr[v] >> 16)];
                image_data[column + 2] = (sbyte)d_colors[512 + luma + BlueFromCb[u]];
            }

            mcu_column_index++;
        }

        return mcu_column_index;
    }
}
