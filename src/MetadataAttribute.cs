/*
 * Two parameterless marker attributes, each itself marked with Metadata and carrying no data.
 */
using System;

[Metadata]
internal sealed class MetadataAttribute : Attribute {
    public MetadataAttribute() { }
}

#region Annotations

[Metadata]
internal sealed class TagAttribute : Attribute {
    public TagAttribute() { }
}

#endregion
