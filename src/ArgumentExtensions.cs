/// <summary>
/// Treats an argument as plain unless it is by-ref or out and lacks the reference annotation.
/// </summary>
internal static class ArgumentExtensions
{
    public static bool IsPlainArgument(this ArgumentInfo argument)
    {
        return !argument.IsByRef && !argument.IsOut || argument.HasAnnotation(WellKnownNames.ReferenceName);
    }
}
