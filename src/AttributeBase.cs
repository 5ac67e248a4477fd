/// <summary>A table of per-model attributes; Version changes whenever its contents change.</summary>
internal abstract class AttributeBase
{
    public int Version { get; protected set; }
}
