using System;

/// <summary>Thrown when input cannot be parsed; carries the failure when one is known.</summary>
internal partial class ParseException : Exception
{
    public readonly ParseFailure Diagnostic;

    public ParseException(string message) : base(message)
    {
    }

    public ParseException(string message, Exception inner) : base(message, inner)
    {
    }

    public ParseException(ParseFailure failure, string message) : base(message)
    {
        Diagnostic = failure;
    }
}
