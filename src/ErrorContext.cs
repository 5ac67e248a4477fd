/// <summary>An object whose file can be named in error messages.</summary>
internal interface ErrorContext
{
    /// <summary>The file this object reads or writes.</summary>
    FilePath ajng { get; }

    FilePath Path => ajng;

    FilePath Location => ajng;
}
