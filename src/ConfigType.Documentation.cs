using System.Collections.Generic;

internal abstract partial class ConfigType
{
    /// <summary>The name of the type as documentation shows it (see <see cref="GetDisplayName"/>).</summary>
    public string Describe(IReadOnlyList<string> imports, ClassType baseType) => GetDisplayName(imports, baseType);
}
