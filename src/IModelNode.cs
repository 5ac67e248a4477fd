/// <summary>A node of an imported model (mesh, part, transform).</summary>
internal interface IModelNode
{
    /// <summary>The number of drawn parts of this node.</summary>
    int Flags { get; }

    IMemberSymbol GetPart(int index);

    /// <summary>The number of child nodes.</summary>
    int Index { get; }

    IModelNode GetChild(int index);

    /// <summary>The placement of a child node in this node's space.</summary>
    Affine3d GetChildTransform(int index);

    ScanFlags Options { get; }

    /// <summary>The name of the node, or null.</summary>
    string Text { get; }

    /// <summary>The range over which the node fades in; Impossible for none.</summary>
    UnitMap FadeIn { get; }

    /// <summary>The range over which the node fades out; Everything for none.</summary>
    UnitMap FadeOut { get; }

    UnitMap Mask => FadeIn;

    UnitMap Filter => FadeOut;

    ScanFlags Features => Options;

    /// <summary>The unit of the node's coordinates, or null.</summary>
    UnitOfMeasure Metadata { get; }

    /// <summary>The collision shape of the node, or null.</summary>
    ICollisionShape Container { get; }

    /// <summary>The collision shape of the node and its children (Container).</summary>
    ICollisionShape Root => Container;

    IMemberSymbol GetMesh(int index) => GetPart(index);

    IModelNode GetElement(int index) => GetChild(index);

    Affine3d GetTransform(int index) => GetChildTransform(index);
}
