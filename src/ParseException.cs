using System;

/// <summary>Thrown when input cannot be parsed; carries the failure when one is known (a toolkit exception, so its Info can be reported).</summary>
internal partial class ParseException : TinmanException
{
    public readonly ParseFailure Diagnostic;

    public ParseException(string message) : base(null, message)
    {
    }

    public ParseException(string message, Exception inner) : base(null, message, inner == null ? null : ErrorInfo.FromException(null, inner))
    {
    }

    public ParseException(ParseFailure failure, string message) : base(null, message)
    {
        Diagnostic = failure;
    }
}
