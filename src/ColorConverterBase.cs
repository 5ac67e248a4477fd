/// <summary>
/// Base for row converters: each ConvertRows call fills one output row and returns the next index,
/// and Reset restarts that sequence. The two builders fill four chroma offset tables in fixed point
/// with 16 fraction bits, the second with larger factors. Red and blue entries are rounded with
/// +32768 and then shifted. The green pair stays unshifted, so callers add the two green entries
/// and shift once.
/// </summary>
abstract class ColorConverterBase
{
    protected int[] BlueFromCb;
    protected int[] GreenFromCb;
    protected int[] GreenFromCr;
    protected int[] RedFromCr;

    public abstract void Reset();

    public abstract int ConvertRows(sbyte[][][] data_units, int mcu_column_index, sbyte[] image_data);

    protected void BuildColorTables()
    {
        RedFromCr = new int[256];
        BlueFromCb = new int[256];
        GreenFromCr = new int[256];
        GreenFromCb = new int[256];

        for (int index = 0; index <= 255; index++)
        {
            int value = index - 128;

            // Example: index 0 gives value -128 and (-11760768 + 32768) >> 16 = -179; index 128
            // gives 0.
            RedFromCr[index] = value * 91881 + 32768 >> 16;
            BlueFromCb[index] = value * 116130 + 32768 >> 16;
            GreenFromCr[index] = value * -46802;
            GreenFromCb[index] = value * -22553 + 32768;
        }
    }

    protected void BuildColorTablesHighPrecision()
    {
        RedFromCr = new int[256];
        BlueFromCb = new int[256];
        GreenFromCr = new int[256];
        GreenFromCb = new int[256];

        for (int extended = 0; extended <= 255; extended++)
        {
            int value_ = extended - 128;

            RedFromCr[extended] = value_ * 183763 + 32768 >> 16;
            BlueFromCb[extended] = value_ * 232260 + 32768 >> 16;
            GreenFromCr[extended] = value_ * -93603;
            GreenFromCb[extended] = value_ * -45107 + 32768;
        }
    }
}
