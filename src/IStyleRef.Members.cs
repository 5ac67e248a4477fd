internal partial interface IStyleRef
{
    /// <summary>Same as <see cref="IsStreamed"/>: the resource is loaded on the background path.</summary>
    bool anrn => IsStreamed;
}
