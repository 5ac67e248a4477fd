using System.Runtime.CompilerServices;

/// <summary>
/// The short names callers chain on a builder. One argument names the superclass (a class type or a
/// named type) or the configurator; a name and a type add a field, optionally with a default value,
/// a constraint ("# != null") or a handler for a virtual field.
/// </summary>
internal sealed partial class ClassTypeBuilder
{
    /// <summary>Leaves the type open, so other types can extend it.</summary>
    public ClassTypeBuilder Abstract()
    {
        this.isSealed = false;
        return this;
    }

    public ClassTypeBuilder Extends(ClassType superClass)
    {
        return this.SetSuperClass(superClass);
    }

    public ClassTypeBuilder Extends(INamed type)
    {
        return this.WithSuperClass(type);
    }

    public ClassTypeBuilder Base(ClassType superClass)
    {
        return this.SetSuperClass(superClass);
    }

    public ClassTypeBuilder Base(INamed type)
    {
        return this.WithSuperClass(type);
    }

    public ClassTypeBuilder With()
    {
        return this.Abstract();
    }

    public ClassTypeBuilder With(ClassType superClass)
    {
        return this.SetSuperClass(superClass);
    }

    public ClassTypeBuilder With(IResolverFactory configurator)
    {
        return this.WithConfigurator(configurator);
    }

    public ClassTypeBuilder With(string name, ConfigType type)
    {
        return this.AddField(name, type, null, null);
    }

    public ClassTypeBuilder With(string name, INamed type)
    {
        return this.AddField(name, type.Name, null, null);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder With(string name, ConfigType type, string constraint)
    {
        return this.AddField(name, type, null, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder With(string name, INamed type, string constraint)
    {
        return this.AddField(name, type.Name, null, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder With(string name, ConfigType type, ConfigValue value, string constraint = null)
    {
        return this.AddField(name, type, value, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder With(string name, INamed type, ConfigValue value, string constraint = null)
    {
        return this.AddField(name, type.Name, value, constraint);
    }

    public ClassTypeBuilder With(string name, ConfigType type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type, handler, value);
    }

    public ClassTypeBuilder With(string name, INamed type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type.Name, handler, value);
    }

    public ClassTypeBuilder Field(string name, ConfigType type)
    {
        return this.AddField(name, type, null, null);
    }

    public ClassTypeBuilder Field(string name, INamed type)
    {
        return this.AddField(name, type.Name, null, null);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Field(string name, ConfigType type, string constraint)
    {
        return this.AddField(name, type, null, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Field(string name, INamed type, string constraint)
    {
        return this.AddField(name, type.Name, null, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Field(string name, ConfigType type, ConfigValue value, string constraint = null)
    {
        return this.AddField(name, type, value, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Field(string name, INamed type, ConfigValue value, string constraint = null)
    {
        return this.AddField(name, type.Name, value, constraint);
    }

    public ClassTypeBuilder Field(string name, ConfigType type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type, handler, value);
    }

    public ClassTypeBuilder Field(string name, INamed type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type.Name, handler, value);
    }

    public ClassTypeBuilder Factory(IResolverFactory configurator)
    {
        return this.WithConfigurator(configurator);
    }

    public ClassTypeBuilder Add(INamed type)
    {
        return this.WithSuperClass(type);
    }

    public ClassTypeBuilder Add(IResolverFactory configurator)
    {
        return this.WithConfigurator(configurator);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Add(string name, ConfigType type, string constraint)
    {
        return this.With(name, type, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Add(string name, INamed type, string constraint)
    {
        return this.With(name, type, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Add(string name, ConfigType type, ConfigValue value, string constraint = null)
    {
        return this.With(name, type, value, constraint);
    }

    [OverloadResolutionPriority(1)]
    public ClassTypeBuilder Add(string name, INamed type, ConfigValue value, string constraint = null)
    {
        return this.With(name, type, value, constraint);
    }

    public ClassTypeBuilder Add(string name, ConfigType type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type, handler, value);
    }

    public ClassTypeBuilder Add(string name, INamed type, Handler handler, ConfigValue value)
    {
        return this.AddVirtualField(name, type.Name, handler, value);
    }

    public ClassTypeBuilder ChildAdd(IResolverFactory configurator)
    {
        return this.WithConfigurator(configurator);
    }

    public ClassTypeBuilder ChildAdd(string name, ConfigType type, string constraint)
    {
        return this.With(name, type, constraint);
    }

    public ClassTypeBuilder ChildAdd(string name, ConfigType type, ConfigValue value, string constraint = null)
    {
        return this.With(name, type, value, constraint);
    }

    public ClassTypeBuilder ChildAdd(string name, INamed type, ConfigValue value, string constraint = null)
    {
        return this.With(name, type, value, constraint);
    }

    /// <summary>Names the configurator that builds objects from values of the type.</summary>
    public ClassTypeBuilder ResolvedBy(IResolverFactory configurator)
    {
        return this.WithConfigurator(configurator);
    }

    public ClassType Done()
    {
        return this.Build();
    }
}
