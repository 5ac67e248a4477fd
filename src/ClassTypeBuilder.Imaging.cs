/// <summary>
/// The name the imaging schemas chain to add a field (a parameter of an operation), with the
/// meanings of <see cref="With(string, INamed, string)"/> and its overloads.
/// </summary>
internal sealed partial class ClassTypeBuilder
{
    public ClassTypeBuilder Parameter(string name, ConfigType type, string constraint) => this.With(name, type, constraint);

    public ClassTypeBuilder Parameter(string name, INamed type, string constraint) => this.With(name, type, constraint);

    public ClassTypeBuilder Parameter(string name, ConfigType type, ConfigValue value, string constraint) => this.With(name, type, value, constraint);

    public ClassTypeBuilder Parameter(string name, INamed type, ConfigValue value, string constraint) => this.With(name, type, value, constraint);

    /// <summary>A field whose value the handler writes when the configuration is made.</summary>
    public ClassTypeBuilder Computed(string name, ConfigType type, Handler handler, ConfigValue value) => this.With(name, type, handler, value);

    public ClassTypeBuilder Property(string name, ConfigType type, Handler handler, ConfigValue value) => this.With(name, type, handler, value);
}
