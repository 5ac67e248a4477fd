using System.Collections.Generic;

internal abstract partial class TypeSymbol2
{
    /// <summary>
    /// The types of the registry that name this type among their base types (each by its primary
    /// declaration, once), as the documentation lists them under "Extended by".
    /// </summary>
    private List<TypeSymbol2> GetNestedTypes()
    {
        var result = new List<TypeSymbol2>();
        CoreTypeRegistry registry = Body;
        if (registry == null)
            return result;
        ObjectTreeUtil.ForEach<TypeSymbol2>(registry, false, type =>
        {
            foreach (TypeReference baseType in type.BaseTypes)
            {
                DeclarationBase declaration = baseType.Reference.OptionalItem;
                if (declaration != null && declaration.Primary == Primary && !result.Contains((TypeSymbol2)type.Primary))
                {
                    result.Add((TypeSymbol2)type.Primary);
                    break;
                }
            }
        });
        return result;
    }
}
