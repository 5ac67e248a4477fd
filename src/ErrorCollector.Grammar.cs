/// <summary>ErrorCollector members of the parser: the input the collected parse failures refer to.</summary>
internal partial class ErrorCollector
{
    private SourceText input;

    /// <summary>
    /// Collects <paramref name="item"/> when it is a diagnostic; a source text is kept instead as the
    /// input that the collected messages refer to (see <see cref="Result"/>).
    /// </summary>
    public void Add(object item)
    {
        Diagnostic2 diagnostic = item as Diagnostic2;
        if (diagnostic != null)
        {
            Add(diagnostic);
            return;
        }
        input = item as SourceText;
    }

    /// <summary>The collected diagnostics as a state; the messages that name no input get the one added.</summary>
    public ConfigState Result
    {
        get
        {
            if (input != null)
            {
                foreach (Diagnostic2 item in items)
                {
                    ConfigMessageFactory message = item as ConfigMessageFactory;
                    if (message != null && message.Input == null)
                    {
                        message.Input = input;
                    }
                }
            }
            return State;
        }
    }
}
