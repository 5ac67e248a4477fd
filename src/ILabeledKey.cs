/// <summary>A key with a label (style and settings lookups use the label).</summary>
internal interface ILabeledKey
{
    string Label { get; }
}
