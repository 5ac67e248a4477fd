/// <summary>
/// The system value a shader field or parameter stands for, as its "System" attribute names it.
/// The shader writers spell some values differently; such names are the same value.
/// </summary>
internal enum ShaderSystemValue
{
    None,
    Position,
    Target,
    Render = Target,
    Depth,
    DepthUnchanged = Depth,
    DepthLessEqual,
    DepthGreaterEqual,
    DispatchThreadId,
    DispatchThreadID = DispatchThreadId,
    DispatchId = DispatchThreadId,
    GroupThreadId,
    DispatchGroupID = GroupThreadId,
    ThreadId = GroupThreadId,
    TessellateFactorInner,
    TessLevelInside = TessellateFactorInner,
    TessellateFactorOuter,
    TessLevelOutside = TessellateFactorOuter
}
