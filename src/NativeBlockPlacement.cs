/// <summary>
/// Where a hand-written native code block sits in generated source: anywhere, at a declaration,
/// inside a class body, at the top of a file, or among the includes.
/// </summary>
internal enum NativeBlockPlacement
{
    Default,
    Declaration,
    ClassBody,
    FilePrologue,
    Include
}
