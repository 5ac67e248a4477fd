/// <summary>An image file format, by name (such as "BMP"); see ImageDefaults.Formats.cs for the formats and their chain.</summary>
internal partial class ImageDefaults
{
}
