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
      this IPathHolder holder, IDataSource source)
    {
        try
        {
            holder.Attach(source);

            return true;
        }

        catch (TinmanException)
        {
            holder.Detach();
            return default;
        }
    }
}
