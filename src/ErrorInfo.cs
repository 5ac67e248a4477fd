/*
 * Immutable error description holding a component, a message, an optional stack trace and a list
 * of causes, which together form a tree. FromException turns an exception and its InnerException
 * chain into nested entries, each with at most one cause. WriteTo renders the tree as indented
 * blocks with numbered causes. ToString and Format render through SourceCodeExtensions with a
 * depth limit.
 */
using System;

[Singleton]
internal sealed class ErrorInfo : CodeNode
{

    [Factory]
    public static ErrorInfo FromException(string component, System.Exception exception)
    {
        string message = exception.Message;
        string stackTrace = exception.StackTrace;
        ErrorInfo cause;
        System.Exception inner;
        if ((inner = exception.InnerException) == null) {
            cause = null;
        }
        else {
            // Recurses down the InnerException chain. An exception with two nested inner
            // exceptions yields three entries, each holding the next one as its only cause.
            cause = FromException(component, inner);
        }

        if (cause != null) {
            return new ErrorInfo(component, message, stackTrace, ArrayUtil2<ErrorInfo>.Of(cause));
        }

        return new ErrorInfo(component, message, stackTrace, null);
    }

    [Factory]
    public static ErrorInfo Create(string component, string message, IReadOnlyList<ErrorInfo> causes)
    {
        return new ErrorInfo(component, message, null, causes);
    }

    public readonly string Message;

    public readonly string Component;

    public readonly string StackTrace;

    public readonly IReadOnlyList<ErrorInfo> Causes;

    public ErrorInfo(string component, string message)
    {
        // Component and message pass through OrDefault with the placeholders '?.?' and 'Unknown
        // error', then get trimmed.
        this.Component = StringUtil.OrDefault(component, "?.?", true).Trim();
        this.Message = StringUtil.OrDefault(message, "Unknown error", true).Trim();
        this.StackTrace = null;
        this.Causes = new EmptyList<ErrorInfo>();
    }

    public override string ToString()
    {
        // Uses a depth of 9999 to render the tree.
        return this.Format(9999);
    }

    public string Format(int depth)
    {
        return SourceCodeExtensions.ToSourceCode(this, depth, "  ", FormatOptions.None);
    }

    public void WriteTo(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("Error at ", false).BeginStrong().Write(this.Component, false).End();
        // The mode suffix, e.g. ' in DEBUG RELEASE mode', is written only when PlatformInfo.Flags
        // has Debug, Release or both set.
        if ((PlatformInfo.Flags & (PlatformFlags.Debug | PlatformFlags.Release)) != 0) {
            writer.Write(" in ", false).Write((PlatformInfo.Flags & PlatformFlags.Debug) != 0 ? "DEBUG " : "", false).Write((PlatformInfo.Flags & PlatformFlags.Release) != 0 ? "RELEASE " : "", false).Write("mode", false);
        }

        writer.Colon().NewLine(1).BeginBlock().Indent(1).NewLine(1).Write(DisplayText(this.Message), WriteMode.Default).Unindent(1).NewLine(1).End();
        if (this.StackTrace != null) {
            writer.NewLine(1).Write("Stacktrace:", false).NewLine(1).BeginBlock().Indent(1).NewLine(1).Write(DisplayText(this.StackTrace), WriteMode.Default).Unindent(1).NewLine(1).End();
        }

        if (this.Causes.Length <= 0) {
            return;
        }

        for (int index = 0; index < this.Causes.Length; index++) {
            // Causes are numbered from 1 against the total, e.g. 'Cause 2/3' for the second of
            // three. Each cause is written inside its own indented block.
            writer.NewLine(1).Write("Cause", false).Space(true).BeginStrong().Write(TextBuilder.FormatLong(index + 1, NumberStyle.Default), false).Write("/", false).Write(TextBuilder.FormatLong(this.Causes.Length, NumberStyle.Default), false).End().Colon().NewLine(1).BeginBlock().Indent(1).NewLine(1).Write(this.Causes.GetAt(index), settings).Unindent(1).NewLine(1).End();
        }
    }

    internal ErrorInfo(string component, string message, string stackTrace, IReadOnlyList<ErrorInfo> causes)
    {
        this.Component = StringUtil.OrDefault(component, "?", true).Trim();
        this.Message = StringUtil.OrDefault(message, "Unknown error", true).Trim();
        this.StackTrace = stackTrace;
        IReadOnlyList<ErrorInfo> list;
        // A null list becomes an empty list, so Causes is never null and WriteTo can read its
        // Length directly.
        if (causes == null) {
            list = new EmptyList<ErrorInfo>();
        }
        else {
            list = causes;
        }

        this.Causes = list;
    }

    private static string DisplayText(string text)
    {
        // Returns placeholders so that null and empty text stay visible in the output.
        string value = text;
        if (value == null) {
            return "<null>";
        }

        if (StringUtil.IsEmpty(value)) {
            return "<empty>";
        }

        return value;
    }
}
