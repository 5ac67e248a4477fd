/// <summary>
/// Base of the updaters that keep a build system's project files (CMake lists, Visual Studio
/// projects) in step with the generated sources of a target.
/// </summary>
internal abstract class ProjectUpdateBase
{
}
