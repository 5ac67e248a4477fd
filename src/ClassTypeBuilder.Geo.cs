using System.Runtime.CompilerServices;

/// <summary>
/// Builder names the geo schemas chain: a field typed by a binder, a class superclass and the
/// configurator.
/// </summary>
internal sealed partial class ClassTypeBuilder
{
    public ClassTypeBuilder AddField(string name, INamed type, ConfigValue value = null, string constraint = null)
    {
        return this.AddField(name, type.Name, value, constraint);
    }

    [OverloadResolutionPriority(-1)]
    public ClassTypeBuilder AddField(string name, INamed type, string constraint)
    {
        return this.AddField(name, type.Name, null, constraint);
    }

    [OverloadResolutionPriority(-1)]
    public ClassTypeBuilder AddField(string name, ConfigType type, string constraint)
    {
        return this.AddField(name, type, null, constraint);
    }

    public ClassTypeBuilder Extend(ClassType superClass) => this.SetSuperClass(superClass);

    public ClassTypeBuilder SetFactory(IResolverFactory configurator) => this.WithConfigurator(configurator);
}
