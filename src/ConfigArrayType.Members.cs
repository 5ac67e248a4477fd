internal sealed partial class ConfigArrayType
{
    /// <summary>The type of the array's elements (the same as <see cref="Element"/>).</summary>
    public ConfigType ElementType => Element;
}
