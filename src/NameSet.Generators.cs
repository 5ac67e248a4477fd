internal sealed partial class NameSet
{
    /// <summary>
    /// The unit the Java and C# generators place files by: the namespace itself, so that
    /// Unit.Name.GetFullName() is the dotted namespace name.
    /// </summary>
    internal NameSet Unit => this;

    /// <summary>
    /// The namespace name, or null when none is set.
    /// </summary>
    internal Context Name => Names.RawValue;

    /// <summary>
    /// The namespace name as the C++ writers read it; same as <see cref="Names"/>.
    /// </summary>
    internal ReferenceNode.ClassReference<Context>.SetClassReference Namespace => Names;

    internal ReferenceNode.ClassReference<Context>.SetClassReference NamespacePath => Names;
}
