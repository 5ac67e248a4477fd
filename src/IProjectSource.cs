/// <summary>
/// An object that defines the projects of a translator build.
/// </summary>
internal interface IProjectSource
{
}
