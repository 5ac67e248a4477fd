internal partial interface ConfigBase
{
    /// <summary>Same as <see cref="Revision"/>.</summary>
    int Version => Revision;
}
