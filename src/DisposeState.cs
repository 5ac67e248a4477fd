/// <summary>
/// Life stage of a disposable object, in order: states from Disposing on no longer accept use.
/// </summary>
internal enum DisposeState
{
    Created,
    Active,
    Started,
    Disposing,
    Disposed
}
