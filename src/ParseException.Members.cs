internal partial class ParseException
{
    /// <summary>The failure this exception carries, or an error with its message when none is known.</summary>
    public Diagnostic2 Failure => (Diagnostic2)Diagnostic ?? ConfigMessageFactory.FromMessage(Message, ConfigMessageKind.Error);

    public Diagnostic2 Details => Failure;
}
