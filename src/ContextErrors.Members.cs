using System;

internal sealed partial class ContextErrors
{
    public static ContextErrors Create(string message, params object[] args)
    {
        return new ContextErrors(args == null || args.Length == 0 ? message : string.Format(message, args));
    }

    public static ContextErrors Error(string message)
    {
        return new ContextErrors(message);
    }

    public static ContextErrors Error(object node)
    {
        return new ContextErrors("Invalid state of '{0}'!", Describe(node));
    }

    public static ContextErrors FileFormatError(string reason)
    {
        return new ContextErrors("Invalid file format: {0}", reason);
    }

    public static ContextErrors InternalError(string message)
    {
        return new ContextErrors("Internal error: {0}", message);
    }

    public static ContextErrors InternalError(object node)
    {
        return new ContextErrors("Internal error at '{0}'!", Describe(node));
    }

    public static ContextErrors InvalidOperation(string message)
    {
        return new ContextErrors(message);
    }

    public static ContextErrors InvalidOperation(object node)
    {
        return new ContextErrors("Invalid operation on '{0}'!", Describe(node));
    }

    public static ContextErrors InvalidState(object node)
    {
        return new ContextErrors("Invalid state of '{0}'!", Describe(node));
    }

    public static ContextErrors MissingContext(object node)
    {
        return new ContextErrors("Node '{0}' does not belong to a project file!", Describe(node));
    }

    public static ContextErrors MissingScope(object node)
    {
        return new ContextErrors("Node '{0}' is not attached to a scope!", Describe(node));
    }

    public static ContextErrors MissingReference(string name, object node)
    {
        return new ContextErrors("Reference '{0}' of '{1}' is not set!", name, Describe(node));
    }

    /// <summary>
    /// Thrown where a node lacks the owner or value its caller needs.
    /// </summary>
    public static ContextErrors UnexpectedState(object node)
    {
        return new ContextErrors("Unexpected state or value: '{0}'!", Describe(node));
    }

    public static ContextErrors Unexpected<T>(T value)
    {
        return new ContextErrors("Unexpected value {0} of {1}!", value, typeof(T).FullName);
    }

    public static ContextErrors UnexpectedValue(object value)
    {
        return new ContextErrors("Unexpected value {0}!", Describe(value));
    }

    public static ContextErrors Unmatched(object value)
    {
        return new ContextErrors("Unmatched value {0}!", Describe(value));
    }

    public static ContextErrors UnknownValue(object value)
    {
        return new ContextErrors("Unknown value {0}!", Describe(value));
    }

    public static ContextErrors Unsupported(string what)
    {
        return new ContextErrors("Unsupported: {0}", what);
    }

    private static string Describe(object value)
    {
        return value == null ? "<null>" : value.ToString();
    }
}
