/// <summary>
/// How a parameter passes its value: into the call, out of it, both ways (ref), or not at all
/// (a hidden parameter, left out of the documentation).
/// </summary>
internal enum ParameterSemantics
{
    In,
    Out,
    Ref,
    Hidden
}
