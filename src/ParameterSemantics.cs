/// <summary>
/// How a parameter passes its value: into the call, out of it, both ways (ref), or not at all
/// (a hidden parameter, left out of the documentation). The values are those of the parameter
/// kinds of <see cref="ParameterMode"/> (Value, Ref, Out, This), so a parameter's kind converts by a cast.
/// </summary>
internal enum ParameterSemantics
{
    In = 0,
    Ref = 1,
    Out = 2,
    Hidden = 3
}
