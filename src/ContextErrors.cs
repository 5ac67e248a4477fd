internal sealed partial class ContextErrors : System.Exception
{
    public static ContextErrors ForNodeTypeMismatch(System.Type expected, System.Type actual)
    {
        // Both types are shown by FullName, so the namespace is included.
        return new ContextErrors("Expected node type '{0}', actual node type is '{1}'!", expected.FullName, actual.FullName);
    }
    public static ContextErrors ForBadReference(ContextBase parent, Child reference)
    {
        // The message gives a short description of the parent, with "?" as its fallback, and then
        // the parent's full ToString() output on a new line.
        return new ContextErrors("Bad reference '{0}.{1}' at '{2}':\r\n{3}", parent.GetType().Name, reference.Name, ObjectTreeUtil.DescribeOrDefault(parent, "?"), parent.ToString());
    }
    public static ContextErrors ForCorruptModelNode(ContextBase parent)
    {
        return new ContextErrors("Corrupt PSI model: {0}\r\n{1}", ObjectTreeUtil.Describe(parent), parent.ToString());
    }
    public static ContextErrors ForCorruptModelText(string diagnostic)
    {
        return new ContextErrors("Corrupt PSI model: {0}\r\n", diagnostic);
    }
    public static ContextErrors FromMessage(string message)
    {
        return new ContextErrors(message);
    }
    public static ContextErrors ForMissingFragmentValue(Child instance)
    {
        string parentDescription;
        string instanceType;
        string referenceName;
        // With a null instance all three arguments stay null, and string.Format renders null as
        // empty, so the message reads "Fragment '.' has no value: ''".
        if (instance == null)
        {
            parentDescription = null;
            instanceType = null;
            referenceName = null;
        }
        else
        {
            parentDescription = ObjectTreeUtil.DescribeOrDefault(instance.Parent, "?");
            instanceType = instance.Parent.GetType().Name;
            referenceName = instance.Name;
        }
        return new ContextErrors("Fragment '{0}.{1}' has no value: '{2}'", instanceType, referenceName, parentDescription);
    }
    public static ContextErrors ForUnexpectedError(string message, params object[] args)
    {
        // The caller's template is formatted first, and its result is passed as one argument, so
        // braces in the formatted text are not read again as placeholders.
        return new ContextErrors("An unexpected error has occurred: {0}", string.Format(message, args));
    }
    public static ContextErrors ForUnknownEnumItem<T>(T value) where T : struct
    {
        return new ContextErrors("Unknown item {0} in enumeration {1}!", value, typeof(T).FullName);
    }
    /// <summary>
    /// FromMessage binds here rather than to the params overload, so its text is used verbatim and
    /// braces in it need no escaping.
    /// </summary>
    private ContextErrors(string message) : base(message)
    {
    }
    private ContextErrors(string message, params object[] args) : base(string.Format(message, args))
    {
    }
}
