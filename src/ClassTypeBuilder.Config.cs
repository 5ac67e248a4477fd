/// <summary>
/// More names callers chain on a builder, with the meanings of <see cref="With()"/> and its
/// overloads: no argument leaves the type open, one names the superclass or the configurator, a
/// name and a type add a field.
/// </summary>
internal sealed partial class ClassTypeBuilder
{
    public ClassTypeBuilder Define() => this.With();

    public ClassTypeBuilder Define(ClassType superClass) => this.With(superClass);

    public ClassTypeBuilder Define(IResolverFactory configurator) => this.With(configurator);

    public ClassTypeBuilder Define(string name, ConfigType type) => this.With(name, type);

    public ClassTypeBuilder Define(string name, INamed type) => this.With(name, type);

    public ClassTypeBuilder Define(string name, ConfigType type, string constraint) => this.With(name, type, constraint);

    public ClassTypeBuilder Define(string name, INamed type, string constraint) => this.With(name, type, constraint);

    public ClassTypeBuilder Define(string name, ConfigType type, ConfigValue value, string constraint = null) => this.With(name, type, value, constraint);

    public ClassTypeBuilder Define(string name, INamed type, ConfigValue value, string constraint = null) => this.With(name, type, value, constraint);

    public ClassTypeBuilder Attribute(string name, ConfigType type, ConfigValue value, string constraint) => this.With(name, type, value, constraint);

    public ClassTypeBuilder Attribute(string name, INamed type, ConfigValue value, string constraint) => this.With(name, type, value, constraint);

    public ClassTypeBuilder WithField(string name, ConfigType type, string constraint) => this.Field(name, type, constraint);

    public ClassTypeBuilder WithField(string name, INamed type, string constraint) => this.Field(name, type, constraint);

    public ClassTypeBuilder WithField(string name, ConfigType type, ConfigValue value, string constraint) => this.Field(name, type, value, constraint);

    public ClassTypeBuilder WithField(string name, INamed type, ConfigValue value, string constraint) => this.Field(name, type, value, constraint);

    public ClassTypeBuilder MakeAbstract() => this.Abstract();

    public ClassTypeBuilder Derive() => this.Abstract();

    public ClassTypeBuilder WithBase(ClassType superClass) => this.Extends(superClass);

    public ClassTypeBuilder WithBase(INamed type) => this.Extends(type);

    public ClassTypeBuilder Inherit(INamed type) => this.Extends(type);

    public ClassTypeBuilder Extend(INamed type) => this.Extends(type);

    public ClassTypeBuilder Implements(INamed type) => this.Extends(type);

    public ClassTypeBuilder Resolver(IResolverFactory configurator) => this.WithConfigurator(configurator);

    public ClassTypeBuilder WithResolver(IResolverFactory configurator) => this.WithConfigurator(configurator);

    public ClassTypeBuilder AddResolver(IResolverFactory configurator) => this.WithConfigurator(configurator);

    public ClassTypeBuilder Implement(IResolverFactory configurator) => this.WithConfigurator(configurator);

    public ClassType BuildClass() => this.Build();
}
