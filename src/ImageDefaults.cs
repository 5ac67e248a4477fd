/// <summary>An image file format, by name (such as "BMP"); see ImageDefaults.Formats.cs for the formats.</summary>
internal partial class ImageDefaults
{
    public readonly string Name;

    public ImageDefaults(string name)
    {
        Name = name;
    }

    /// <summary>The name the configuration uses for the format.</summary>
    public string Key => Name;

    public override string ToString() => Name;
}
