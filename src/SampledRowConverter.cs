/*
 * Converts one output row per call for images whose components may be sampled at lower rates. It
 * first expands each needed component to full size, then combines the components per pixel. The
 * constructor checks the component count against the color space, picks one of six conversions,
 * chooses an expansion method per component, and throws for combinations it cannot handle.
 * ConvertRows expands a group of maxVSampling rows whenever the previous group is used up, then
 * emits one row of that group per call. Reset must precede the first call.
 */
using System;

sealed class SampledRowConverter : ColorConverterBase
{
    /// <summary>
    /// Expanded rows per component. Components expanded here own their rows, starting at 0. For
    /// full-size components the slot is replaced by the caller's data_units entry on each refill.
    /// </summary>
    private readonly sbyte[][][] d_buffer;
    private readonly int d_data_unit_count;
    /// <summary>
    /// Selects which of the six pixel conversions ConvertRows dispatches to; a value of 0 after
    /// both switches means the pair is unsupported, and the constructor throws.
    /// </summary>
    private readonly int d_conversion;
    /// <summary>
    /// Row offset added when reading each component's buffer: the start row for components used in
    /// place, 0 for expanded ones.
    /// </summary>
    private readonly int[] d_row;
    /// <summary>
    /// Horizontal repeat factor per component; allocated only when some component uses
    /// integer-factor expansion, so it stays null otherwise, and only that path reads it.
    /// </summary>
    private readonly int[] d_method_0_column;
    /// <summary>
    /// Vertical repeat factor, allocated under the same condition.
    /// </summary>
    private readonly int[] d_method_1_column;
    /// <summary>
    /// Holds the component count from the reader.
    /// </summary>
    private readonly int d_sample_height;
    /// <summary>
    /// Source rows that one group of output rows consumes per component; used to scale the incoming
    /// index to a start row.
    /// </summary>
    private readonly int[] d_sample_maximum_verticals;
    /// <summary>
    /// Loop temporary holding the component currently being expanded.
    /// </summary>
    private int d_palette_index;
    private int d_start_row;
    /// <summary>
    /// Expansion method per component: 1 is used in place, 2 doubles across, 3 doubles across and
    /// down, 4 repeats by integer factors, and 5 is skipped.
    /// </summary>
    private readonly int[] d_method_1_row;
    /// <summary>
    /// Row of the current group to emit next; once it reaches d_data_unit_count, the following call
    /// refills.
    /// </summary>
    private int d_row_index;
    private readonly int d_sample_width;
    private readonly int[] d_colors;

    internal SampledRowConverter(JpegImageReader context)
    {
        d_colors = context.clampTable;
        d_sample_width = context.pixelCount;
        d_sample_height = context.componentCount;
        d_data_unit_count = context.maxVSampling;

        int jpeg_color_space = context.colorSpace;

        // Checks the component count for each listed color space: 4 needs one component, 1, 2, 5
        // and 6 need three, 3 and 7 need four, and any other value needs at least one.
        switch (jpeg_color_space)
        {
            case 4:
                {
                    if (d_sample_height != 1)
                    {
                        throw context.CreateJpegErrorInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "bad color space");
                    }

                    break;
                }
            case 1:
            case 2:
            case 5:
            case 6:
                {
                    if (d_sample_height != 3)
                    {
                        throw context.CreateJpegErrorInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "bad color space");
                    }
        
                    break;
                }
            case 3:
            case 7:
                {
                    if (d_sample_height != 4)
                    {
                        throw context.CreateJpegErrorInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "bad color space");
                    }

                    break;
                }
            default:
                {
                    if (d_sample_height < 1)
                    {
                        throw context.CreateJpegErrorInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "bad color space");
                    }

                    break;
                }
        }

        // A color transform is accepted only with color space 5 or 1.
        if (context.hasColorTransform && jpeg_color_space != 5 && jpeg_color_space != 1)
        {
            throw context.CreateJpegErrorInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "bad color conversion");
        }

        d_conversion = 0;
        
        int method = context.colorMode;

        switch (method)
        {
            case 4:
                {
                    jpeg_color_space = context.colorSpace;

                    // Color mode 4 with color space 2, 4 or 6 takes the first component as is.
                    if (jpeg_color_space == 2 || jpeg_color_space == 4 || jpeg_color_space == 6)
                    {
                        d_conversion = 2;

                        // Only the first component is needed, so skip upsampling the others.

                        for (int index = 1; index < d_sample_height; index++)
                        {
                            context.components[index].IsSampled = false;
                        }
                    }

                    break;
                }
            case 5:
                {
                    jpeg_color_space = context.colorSpace;

                    // Color mode 5 picks the conversion from the color space. Spaces 2 and 6 share
                    // the same conversion but build different tables, and space 5 takes the
                    // transform path only when hasColorTransform is set.
                    switch (jpeg_color_space)
                    {
                        case 6:
                            {
                                d_conversion = 5;
                                BuildColorTables();
                                break;
                            }
                        case 2:
                            {
                                d_conversion = 5;
                                BuildColorTablesHighPrecision();
                                break;
                            }
                        case 5:
                            {
                                d_conversion = context.hasColorTransform ? 4 : 3;
                                break;
                            }
                        case 3:
                            {
                                d_conversion = 1;
                                break;
                            }
                        case 7:
                            {
                                d_conversion = 6;
                                BuildColorTables();
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }

                    break;
                }
        }

        // Any pairing the two switches did not set ends here, such as mode 5 with space 1 or mode
        // 4 with space 3.
        if (d_conversion == 0)
        {
            throw context.CreateJpegWarningInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", TextBuilder.CreateEncoder("color conversion (# -> #)").append((long)context.colorSpace, NumberStyle.None).append_last((long)context.colorMode, NumberStyle.None));
        }

        d_method_1_row = new int[10];
        d_sample_maximum_verticals = new int[10];
        d_row = new int[10];
        d_buffer = new sbyte[10][][];

        for (int index = 0; index < d_sample_height; index++)
        {
            ComponentInfo info = context.components[index];

            // Integer division, so each result is truncated before it is compared with
            // maxHSampling and maxVSampling.
            int sample_width = info.HorizontalSampling * info.MaxHorizontalSampling / context.mcuWidth;
            int sample_height = info.VerticalSampling * info.MaxVerticalSampling / context.mcuHeight;
            
            d_sample_maximum_verticals[index] = sample_height;

            // Skipped components get no buffer, and ConvertRows leaves them untouched.
            if (!info.IsSampled)
            {
                d_method_1_row[index] = 5;
            }
            else if (sample_width == context.maxHSampling && sample_height == context.maxVSampling)
            {
                d_method_1_row[index] = 1;
            }
            else
            {
                // Method 4 example: with maxHSampling 4 and sample_width 1, each sample repeats 4
                // times across; with maxVSampling 2 and sample_height 1, each row is copied once
                // below. A ratio such as 3 to 2 leaves a remainder and throws.
                if (sample_width * 2 == context.maxHSampling && sample_height == context.maxVSampling)
                {
                    d_method_1_row[index] = 2;
                }
                else if (sample_width * 2 == context.maxHSampling && sample_height * 2 == context.maxVSampling)
                {
                    d_method_1_row[index] = 3;
                }
                else if (context.maxHSampling % sample_width == 0 && context.maxVSampling % sample_height == 0)
                {
                    d_method_1_row[index] = 4;

                    if (d_method_0_column == null)
                    {
                        d_method_0_column = new int[10];
                    }

                    d_method_0_column[index] = context.maxHSampling / sample_width;

                    if (d_method_1_column == null)
                    {
                        d_method_1_column = new int[10];
                    }

                    d_method_1_column[index] = context.maxVSampling / sample_height;
                }
                else
                {
                    throw context.CreateJpegWarningInstance("Image_File_Reader_Jpeg_Sampler2.Image_File_Reader_Jpeg_Sampler2", "fractional sampling");
                }

                // Only expanded components get a buffer. The row length passed is pixelCount
                // rounded up to a multiple of maxHSampling, which covers the extra columns the
                // doubling and repeat loops write. For example, width 5 with maxHSampling 2 passes
                // 6, and method 2 writes columns 0 to 5.
                d_buffer[index] = JpegImageReader.AllocatePlane(JpegImageReader.RoundUpToMultiple(context.pixelCount, context.maxHSampling), context.maxVSampling);
            }
        }
    }

    public override void Reset()
    {
        // Sets the row counter to the group size, so the next ConvertRows call refills before
        // emitting.
        d_row_index = d_data_unit_count;
    }

    /// <summary>
    /// Each call writes one row into image_data. Example with d_data_unit_count 2: two calls with
    /// index 5 refill from source rows scaled from 5, emit rows 0 and 1 of the group, and return 5
    /// and then 6.
    /// </summary>
    public override int ConvertRows(sbyte[][][] data_units, int mcu_column_index, sbyte[] image_data)
    {
        if (d_row_index >= d_data_unit_count)
        {
            for (int index = 0; index < d_sample_height; index++)
            {
                d_row[index] = 0;

                d_palette_index = index;
                // The start row scales the incoming index by the component's rows per group: index
                // 5 with one row per group starts at source row 5, and with two it starts at row
                // 10.
                d_start_row = mcu_column_index * d_sample_maximum_verticals[index];

                int value = d_method_1_row[d_palette_index];

                switch (value)
                {
                    case 5:
                        {
                            break;
                        }

                    case 1:
                        {
                            // Full-size components are read in place: the slot now refers to the
                            // caller's array, and d_row shifts each read to the start row.
                            d_buffer[d_palette_index] = data_units[index];

                            d_row[d_palette_index] = d_start_row;

                            break;
                        }
                    case 2:
                        {
                            // Each source sample is written twice across, and output rows map one
                            // to one onto source rows.
                            for (int index2 = 0; index2 < d_data_unit_count; index2++)
                            {
                                int column = 0;
                                int source_column = 0;

                                while (column < d_sample_width)
                                {
                                    sbyte sample = data_units[index][d_start_row + index2][source_column];

                                    d_buffer[d_palette_index][index2][column++] = sample;
                                    d_buffer[d_palette_index][index2][column++] = sample;

                                    source_column++;
                                }
                            }

                            break;
                        }

                    case 3:
                        {
                            int index3 = 0;

                            // Each source row fills an even output row, which is then copied into
                            // the odd row below; with group size 2, one source row fills rows 0
                            // and 1.
                            for (int index4 = 0; index4 < d_data_unit_count; index4 += 2)
                            {
                                int source_row = d_start_row + index3;
                                int column = 0;
                                int source_column = 0;

                                while (column < d_sample_width)
                                {
                                    sbyte sample = data_units[index][source_row][source_column];

                                    d_buffer[d_palette_index][index4][column++] = sample;
                                    d_buffer[d_palette_index][index4][column++] = sample;

                                    source_column++;
                                }

                                JpegImageReader.CopyPlane(d_buffer[d_palette_index], index4, d_buffer[d_palette_index], index4 + 1, 1, d_sample_width);
                                
                                index3++;
                            }
                            
                            break;
                        }

                    case 4:
                        {
                            int index5 = 0;
                            int index6 = 0;

                            while (index6 < d_data_unit_count)
                            {
                                int source_row = d_start_row + index5;
                                int column = 0;

                                // The check against column stops the loop once the output row is
                                // full.
                                for (int index7 = 0; index7 < d_sample_width && column < d_sample_width; index7++)
                                {
                                    sbyte sample = data_units[index][source_row][index7];

                                    for (int count = d_method_0_column[d_palette_index]; count > 0; count--)
                                    {
                                        d_buffer[d_palette_index][index6][column++] = sample;
                                    }
                                }

                                // The first row of each band is filled above, and the remaining
                                // factor - 1 rows are copied from it.
                                if (d_method_1_column[d_palette_index] > 1)
                                {
                                    JpegImageReader.CopyPlane(d_buffer[d_palette_index], index6, d_buffer[d_palette_index], index6 + 1, d_method_1_column[d_palette_index] - 1, d_sample_width);
                                }

                                index5++;
                                // One source row feeds each band of d_method_1_column output rows.
                                index6 += d_method_1_column[d_palette_index];
                            }

                            break;
                        }
                    default:
                        {
                            // An unknown method is reported, and the call returns 0 instead of an
                            // index.
                            TinmanException.ReportUnknownItem("Image_File_Reader_Jpeg_Sampler2.Process", "Method", d_method_1_row[d_palette_index]);

                            return 0;
                        }
                }
            }
            
            // The group is ready, and emission restarts at its first row.
            d_row_index = 0;
        }
        
        int conversion = d_conversion;

        // Each conversion reads row d_row_index plus the component's d_row offset.
        switch (conversion)
        {
            case 1:
                {
                    CMYK(d_buffer, d_row_index, image_data);
                    break;
                }
            case 2:
                {
                    GRAYSCALE(d_buffer, d_row_index, image_data);
                    break;
                }
            case 3:
                {
                    RGB(d_buffer, d_row_index, image_data);
                    break;
                }
            case 4:
                {
                    RGB_TRANSFORM(d_buffer, d_row_index, image_data);
                    break;
                }
            case 5:
                {
                    YCbCr(d_buffer, d_row_index, image_data);
                    break;
                }
            case 6:
                {
                    YCbCrA(d_buffer, d_row_index, image_data);
                    break;
                }
            default:
                {
                    TinmanException.ReportUnknownItem("Image_File_Reader_Jpeg_Sampler2.Process", "Conversion", d_conversion);

                    return 0;
                }
        }

        // The returned index advances only after the last row of the group has been emitted.
        int row_index = d_row_index + 1;
        
        d_row_index = row_index;
        
        if (row_index >= d_data_unit_count)
        {
            mcu_column_index++;
        }

        return mcu_column_index;
    }

    /// <summary>
    /// Scales each of the first three components by the fourth over 255, truncating: 200 with a
    /// fourth value of 128 gives 25600 / 255 = 100.
    /// </summary>
    private void CMYK([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        sbyte[] buffer_0 = buffer[0][column_index + d_row[0]];
        sbyte[] buffer_1 = buffer[1][column_index + d_row[1]];
        sbyte[] buffer_2 = buffer[2][column_index + d_row[2]];
        sbyte[] buffer_3 = buffer[3][column_index + d_row[3]];

        for (int index = 0; index < d_sample_width; index++)
        {
            int value = buffer_3[index] & 0xff;

            image_data[index * 3] = (sbyte)((buffer_0[index] & 0xff) * value / 255);
            image_data[index * 3 + 1] = (sbyte)((buffer_1[index] & 0xff) * value / 255);
            image_data[index * 3 + 2] = (sbyte)((buffer_2[index] & 0xff) * value / 255);
        }
    }

    /// <summary>
    /// Copies one byte per pixel from the first component, unlike the three-byte output of the
    /// other conversions.
    /// </summary>
    private void GRAYSCALE([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        Array.Copy(buffer[0][column_index + d_row[0]], 0, image_data, 0, d_sample_width);
    }

    /// <summary>
    /// Interleaves the three components byte by byte without changing them.
    /// </summary>
    private void RGB([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        sbyte[] buffer_0 = buffer[0][column_index + d_row[0]];
        sbyte[] buffer_1 = buffer[1][column_index + d_row[1]];
        sbyte[] buffer_2 = buffer[2][column_index + d_row[2]];

        for (int index = 0; index < d_sample_width; index++)
        {
            image_data[index * 3] = buffer_0[index];
            image_data[index * 3 + 1] = buffer_1[index];
            image_data[index * 3 + 2] = buffer_2[index];
        }
    }

    /// <summary>
    /// Adds the second component minus 128 to the first and third and keeps the low 8 bits, since +
    /// and - bind tighter than &amp;. For example, 10 and 200 give 82, while 200 and 200 give 272,
    /// which wraps to 16.
    /// </summary>
    private void RGB_TRANSFORM([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        sbyte[] buffer_0 = buffer[0][column_index + d_row[0]];
        sbyte[] buffer_1 = buffer[1][column_index + d_row[1]];
        sbyte[] buffer_2 = buffer[2][column_index + d_row[2]];

        for (int index = 0; index < d_sample_width; index++)
        {
            int value_0 = buffer_0[index] & 0xff;
            int value_1 = buffer_1[index] & 0xff;
            int value_2 = buffer_2[index] & 0xff;

            image_data[index * 3] = (sbyte)(value_0 + value_1 - 128 & 0xff);
            image_data[index * 3 + 1] = (sbyte)value_1;
            image_data[index * 3 + 2] = (sbyte)(value_2 + value_1 - 128 & 0xff);
        }
    }

    /// <summary>
    /// Uses the same table lookups as BufferedRowConverter, with 512 folded into luma once per
    /// pixel; because the chroma rows come from the expanded buffers, each pixel has its own Cb and
    /// Cr.
    /// </summary>
    private void YCbCr([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        for (int index = 0; index < d_sample_width; index++)
        {
            int luma = (buffer[0][column_index + d_row[0]][index] & 0xff) + 512;
            int cb = buffer[1][column_index + d_row[1]][index] & 0xff;
            int cr = buffer[2][column_index + d_row[2]][index] & 0xff;

            image_data[index * 3] = (sbyte)d_colors[luma + RedFromCr[cr]];
            image_data[index * 3 + 1] = (sbyte)d_colors[luma + (GreenFromCb[cb] + GreenFromCr[cr] >> 16)];
            image_data[index * 3 + 2] = (sbyte)d_colors[luma + BlueFromCb[cb]];
        }
    }

    /// <summary>
    /// Looks up each channel at 767 minus the sum rather than 512 plus it, so luma 255 with zero
    /// offsets reads the entry that luma 0 reads in YCbCr. Each result is then scaled by the fourth
    /// component over 255, truncating.
    /// </summary>
    private void YCbCrA([ArrayParam] sbyte[][][] buffer, int column_index, [ArrayParam] sbyte[] image_data)
    {
        for (int index = 0; index < d_sample_width; index++)
        {
            int luma = buffer[0][column_index + d_row[0]][index] & 0xff;
            int cb = buffer[1][column_index + d_row[1]][index] & 0xff;
            int cr = buffer[2][column_index + d_row[2]][index] & 0xff;
            int red = d_colors[767 - (luma + RedFromCr[cr])];
            int green = d_colors[767 - (luma + (GreenFromCb[cb] + GreenFromCr[cr] >> 16))];
            int blue = d_colors[767 - (luma + BlueFromCb[cb])];
            int key = buffer[3][column_index + d_row[3]][index] & 0xff;

            image_data[index * 3] = (sbyte)(red * key / 255);
            image_data[index * 3 + 1] = (sbyte)(green * key / 255);
            image_data[index * 3 + 2] = (sbyte)(blue * key / 255);
        }
    }
}
