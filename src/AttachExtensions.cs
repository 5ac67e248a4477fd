/// <summary>
/// Helper methods for <see cref="IPathHolder"/>.
/// </summary>
internal static class AttachExtensions
{
    /// <summary>
    /// Returns false and detaches when Attach throws TinmanException; any other exception
    /// propagates.
    /// </summary>
    public static bool TryAttach(
      this IPathHolder a, IDataSource b)
    {
        try
        {
            a.Attach(b);

            return true;
        }

        catch (TinmanException)
        {
            a.Detach();
            return default;
        }
    }
}
