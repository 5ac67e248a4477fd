/// <summary>A drawing target as its sources see it: the extent it draws into, and the file it names in errors.</summary>
internal interface ISessionHandle : Disposable, IDisposableResource, System.IDisposable, ErrorContext
{
    /// <summary>The width and height the target draws into.</summary>
    Vector2f Extent { get; }
}
