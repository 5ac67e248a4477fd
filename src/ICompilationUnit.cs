/// <summary>
/// One parsed source file.
/// </summary>
internal interface ICompilationUnit
{
}
