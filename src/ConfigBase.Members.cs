internal partial interface ConfigBase
{
    /// <summary>The revision a stored copy was written at; a differing one means rewrite it.</summary>
    int PrefixSize => Revision;
}
