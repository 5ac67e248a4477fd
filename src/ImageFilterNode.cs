/// <summary>An image node made from another image, <see cref="Parent"/>, by one operation.</summary>
internal abstract class ImageFilterNode : ImageNode
{
    protected readonly IUnitValue Parent;

    protected ImageFilterNode(IUnitValue parent)
    {
        Parent = parent;
    }

    /// <summary>Same type over an equal parent.</summary>
    protected override bool IsEqualTo(ImageNode other) => base.IsEqualTo(other) && EqualityHelper<IUnitValue>.AreEqual(Parent, ((ImageFilterNode)other).Parent);

    public override int GetHashCode() => HashCodeCombiner.MixInt(Parent == null ? 0 : Parent.GetHashCode(), base.GetHashCode());
}
