/// <summary>
/// Tells which declarations count as internals: those that are not public.
/// </summary>
internal static class InternalsHelper
{
    public static bool IsInternal(DeclarationBase declaration)
    {
        return !declaration.IsPublic;
    }
}
