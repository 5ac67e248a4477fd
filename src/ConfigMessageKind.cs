internal enum ConfigMessageKind
{
    Error,
}
