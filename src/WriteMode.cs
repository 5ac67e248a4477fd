internal enum WriteMode
{
    Default,
    Verbatim,
    Identifier,
    MethodBodyStart
}
