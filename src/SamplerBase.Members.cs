/// <summary>The <see cref="IGridState"/> view of a sampler: the texture, mip level and filter, the capability flags and the apply/revert calls.</summary>
internal abstract partial class SamplerBase
{
    IGridBuffer IGridState.Buffer
    {
        get { return Texture; }
        set { Texture = value; }
    }

    bool IGridState.CanUndo => CanSetTexture;

    bool IGridState.CanRedo => CanSetLevel;

    bool IGridState.IsDirty => CanSetWrap;

    bool IGridState.IsLocked => CanSetFilter;

    bool IGridState.IsReadOnly => CanSetBorder;

    int IGridState.Version
    {
        get { return MipLevel; }
        set { MipLevel = value; }
    }

    LayoutMode IGridState.Mode
    {
        get { return Filter; }
        set { Filter = value; }
    }

    void IGridState.SetRange(int unit, int slot) => Apply(unit, slot);

    void IGridState.InsertRange(int unit, int slot, int level) => ApplyRange(unit, slot, level);

    void IGridState.RemoveRange(int unit, int slot) => Revert(unit, slot);
}
