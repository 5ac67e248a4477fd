/// <summary>
/// Life stage of a disposable object, in order: states from Disposing on no longer accept use.
/// </summary>
internal enum DisposeState
{
    Created,
    Active,
    /// <summary>The in-use state under the name the started checks use (same as Active).</summary>
    Started = Active,
    Disposing,
    Disposed
}
