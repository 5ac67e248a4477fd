/// <summary>
/// The material entries a color layer paints with, and the bits of the entries in use: LowBits
/// hold entries 0 to 31, HighBits entries 32 to 63.
/// </summary>
internal sealed class LayerMask
{
    private readonly ExportEntry[] entries = new ExportEntry[64];

    private int lowBits;

    private int highBits;

    public ExportEntry[] Entries
    {
        get
        {
            return entries;
        }
    }

    public int LowBits
    {
        get
        {
            return lowBits;
        }
    }

    public int HighBits
    {
        get
        {
            return highBits;
        }
    }

    public double GridSpacing { get; set; }

    public Vector32 HeightBlend { get; set; }

    public float Sharpness { get; set; }

    /// <summary>
    /// Recomputes the bits from the entries, so changes to the entries array show.
    /// </summary>
    public void Update()
    {
        lowBits = 0;
        highBits = 0;

        for (int i = 0; i < entries.Length; i++)
        {
            if (entries[i] == null)
            {
                continue;
            }

            if (i < 32)
            {
                lowBits |= 1 << i;
            }
            else
            {
                highBits |= 1 << (i - 32);
            }
        }
    }
}
