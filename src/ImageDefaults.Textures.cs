/// <summary>The name the glTF textures show for a format.</summary>
internal partial class ImageDefaults
{
    public string Title => Name;
}
