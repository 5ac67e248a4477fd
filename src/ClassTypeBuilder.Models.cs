internal sealed partial class ClassTypeBuilder
{
    /// <summary>Extends the named type, as <see cref="Extend(INamed)"/>.</summary>
    public ClassTypeBuilder With(INamed type) => this.Extends(type);
}
