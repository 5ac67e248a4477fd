internal partial interface ISceneItem
{
    /// <summary>Same as <see cref="IsActive4"/>.</summary>
    bool IsEnabled
    {
        get => IsActive4;
        set => IsActive4 = value;
    }
}
