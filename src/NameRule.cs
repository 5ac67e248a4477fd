/// <summary>
/// Validation rule 1, with no style category, checks names on three node kinds. A PrimitiveType
/// fails when its ReferenceName IsNull, and a NamedElement fails when its FullName IsUnknown. A
/// CodeUnit fails when its Namespace or any using IsUnknown. Each problem is reported through
/// CreateError at the matching member or using index and adds OptionFlags.Failed. The three checks
/// are independent, so a node of several of these kinds gets every check that applies.
/// </summary>
internal sealed class NameRule : ModelRule
{
    internal NameRule()
        : base(1, StyleFlags.None)
    {
    }

    /// <inheritdoc />
    public override OptionFlags Validate(SymbolNode node, ErrorCollector errors)
    {
        OptionFlags result = OptionFlags.None;
        {
            PrimitiveType element = node as PrimitiveType;
            if (element != null)
            {
                if (element.ReferenceName.IsNull)
                {
                    errors.AtMember("Name", CreateError(node, "bad code model: invalid name"), null);
                    result |= OptionFlags.Failed;
                }
            }
        }

        {
            NamedElement element = node as NamedElement;
            if (element != null)
            {
                if (element.FullName.IsUnknown)
                {
                    errors.AtMember("Name", CreateError(node, "bad code model: invalid name"), null);
                    result |= OptionFlags.Failed;
                }
            }
        }

        {
            CodeUnit element = node as CodeUnit;
            if (element != null)
            {
                if (element.Namespace.IsUnknown)
                {
                    errors.AtMember("Name", CreateError(node, "bad code model: invalid namespace name"), null);
                    result |= OptionFlags.Failed;
                }

                // Usings are always opened as an item list, even when none fail. AtItem is called
                // only for bad entries, and EndItems closes the list.
                errors.AtMember("Usings", null);
                for (int i = 0; i < element.Usings.Length; i++)
                {
                    if (element.Usings.GetAt(i).IsUnknown)
                    {
                        errors.AtItem(i, CreateError(node, "bad code model: invalid using name"), null);
                        result |= OptionFlags.Failed;
                    }
                }

                errors.EndItems();
            }
        }

        return result;
    }
}
