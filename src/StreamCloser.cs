/// <summary>
/// Finishes and closes a wrapped stream.
/// </summary>
internal sealed partial class StreamCloser : DisposableBase, FlushTarget
{
    #region Methods
    #region Operations

    #region Finish
    /// <summary>
    /// Finishes the wrapped stream.
    /// </summary>
    public void Finish()
    {
        // The call is delegated to the wrapped stream.
        stream.Finish();
    }
    #endregion // Finish
    #endregion // Operations

    #region Base overrides
    /// <summary>
    /// Finish runs before the stream is disposed, and an ArchiveIoException is only logged, so
    /// disposal and the base release still happen.
    /// </summary>
    protected override void ReleaseResources()
    {
        try
        {
            Finish();
        }
        catch (ArchiveIoException error)
        {
            if (Logger.IsErrorEnabled(TypeTag))
            {
                Logger.Error(TypeTag, error);
            }
        }

        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }

        base.ReleaseResources();
    }
    #endregion // Base overrides
    #endregion // Methods
}
