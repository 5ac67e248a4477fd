/// <summary>An object whose file can be named in error messages.</summary>
internal interface ErrorContext
{
}
