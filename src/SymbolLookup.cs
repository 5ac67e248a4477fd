/// <summary>
/// Symbol lookup finds symbols visible from a scope, selects overloads
/// and writes C# declaration fragments.
/// </summary>
internal static partial class SymbolLookup
{
    #region internal methods

    /// <summary>
    /// Does a linear scan and returns the first parameter with an equal name; a null name or
    /// parameter list gives null.
    /// </summary>
    [HotPath]
    internal static ParameterSymbol FindParameter (MethodName name, ParameterList parameters)
    {
        if (name.IsNull || parameters == null)
        {
            return null;
        }

        for (int i = 0; i < parameters.Parameters.Length; i++)
        {
            ParameterSymbol param = parameters.Parameters.GetAt (i);

            if (name.Equals (param.Name))
            {
                return param;
            }
        }

        return null;
    }

    /// <summary>
    /// Search order is this class's member table, then non-method entries in its member groups,
    /// then each resolvable base type, depth first in declaration order; base types that do not
    /// resolve to a ClassSymbol are skipped.
    /// </summary>
    [HotPath]
    private static SymbolNode FindClassMember (MethodName name, ClassSymbol classSymbol)
    {
        OverloadSet overloads = classSymbol.MemberTable.GetValueOrDefault (name, null);
        SymbolNode foundMember = overloads;

        if (overloads != null)
        {
            return foundMember;
        }

        for (int i = 0; i < classSymbol.MemberGroups.Length; i++)
        {
            MemberGroup group = classSymbol.MemberGroups.GetAt (i);

            for (int j = 0; j < group.Entries.Length; j++)
            {
                MemberEntry entry = group.Entries.GetAt (j);

                // Method entries are passed over here and can only be found through the member
                // table.
                if (name.Equals (entry.Name) && !(entry is MethodSymbol))
                {
                    return entry;
                }
            }
        }

        for (int i = 0; i < classSymbol.BaseTypes.Length; i++)
        {
            ClassSymbol baseClass;

            if ((baseClass = classSymbol.BaseTypes.GetAt (i).Resolved as ClassSymbol) != null)
            {
                if ((foundMember = FindClassMember (name, baseClass)) != null)
                {
                    return foundMember;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Lookup runs only when there are no type arguments; with any type argument the result is
    /// null.
    /// </summary>
    [HotPath]
    internal static SymbolNode LookupInScope (
        MethodName name, IReadOnlyList <TypeSymbol> typeArguments, SymbolNode scope)
    {
        if (name.IsNull || scope == null)
        {
            return null;
        }

        if (typeArguments == null || typeArguments.Length == 0)
        {
            // The container searched first is the scope's AsEvent statement if there is one, else
            // the nearest SymbolModifier at or above the scope.
            Statement statement = scope.AsEvent;
            SymbolNode container = statement;

            if (statement == null)
            {
                container = SymbolFinder <SymbolModifier>.FindAncestor (scope, true);
            }

            SymbolNode found;

            if ((found = FindMember (name, container)) != null)
            {
                return found;
            }

            AttributeSymbol attribute;
            CodeUnit unit;
            CodeLibrary library;
            PredefinedType predefined;

            // Next, members of the class named by an enclosing attribute are searched.
            if ((attribute = SymbolFinder <AttributeSymbol>.FindAncestor (scope, true)) != null)
            {
                ClassSymbol attributeClass;

                if ((attributeClass = attribute.AttributeType.Resolved as ClassSymbol) != null)
                {
                    if ((found = FindMember (name, attributeClass)) != null)
                    {
                        return found;
                    }
                }
            }

            // Then the name is resolved as a one-part qualified name with the full namespace and
            // using search.
            if ((found = LookupQualifiedName (name.ToSet (false), scope, false, false)) != null)
            {
                return found;
            }

            unit = scope.AsType;
            library = scope.AsField;

            if (unit != null && library != null)
            {
                NamespaceGroup group = null;

                // Runs count + 1 times: each using gives a key made by appending the name, and the
                // last pass tries the bare name; with usings System and System.IO and name Text,
                // the keys are System.Text, System.IO.Text and Text, and every hit is collected
                // into one NamespaceGroup.
                for (int count = unit.Usings.Length, i = 0; i <= count; i++)
                {
                    NamespaceNode node = library.Nodes.GetValueOrDefault (
                        i < count ? unit.Usings.GetAt (i).AppendPart (name) : name.ToSet (false), null);

                    if (node != null)
                    {
                        if (group == null)
                        {
                            group = new NamespaceGroup (name.ToSet (false), null);
                        }

                        group.AddMember (node);
                    }
                }

                if (group != null)
                {
                    return group;
                }
            }

            // Last, a keyword such as "int" is mapped to its singleton, and the class of its
            // System.Int32 unit is returned if the library has one.
            if ((predefined = PredefinedType.FromKeyword (name.DisplayText)) != null)
            {
                if ((found = predefined.FindImplementation (scope)) != null)
                {
                    return found;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first path whose symbol has an equal name; a null name or source gives null.
    /// </summary>
    [HotPath]
    internal static ParameterInfo FindNamedParameter (MethodName name, IPathSource source)
    {
        if (name.IsNull || source == null)
        {
            return null;
        }

        for (int i = 0; i < source.Paths.Length; i++)
        {
            ParameterInfo param = source.Paths.GetAt (i);

            if (name.Equals (param.Symbol.Name))
            {
                return param;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the index of the chosen overload, or -1 if none fits or the best choices are
    /// ambiguous.
    /// </summary>
    [HotPath]
    internal static int SelectBestOverload (OverloadSet overloads, IReadOnlyList <Argument> arguments)
    {
        int best = -1;

        for (int i = 0; i < overloads.Members.Length; i++)
        {
            OverloadCandidate candidate = overloads.Members.GetAt (i);

            // A candidate with fewer parameters than arguments is never considered.
            if (candidate.Parameters.Length >= arguments.Length)
            {
                bool matches = true;

                for (int j = 0; j < candidate.Parameters.Length; j++)
                {
                    Argument argument;
                    ParameterInfo param = candidate.Parameters.GetAt (j);

                    // Parameters past the last argument are allowed only if their symbol has a
                    // default value.
                    if (j >= arguments.Length)
                    {
                        if (param.Symbol.Value2 != null)
                        {
                            continue;
                        }

                        matches = false;
                        break;
                    }

                    argument = arguments.GetAt (j);

                    // The argument direction has to match exactly, and then the parameter type has
                    // to accept the argument's result type.
                    if (argument.Direction != param.Direction)
                    {
                        matches = false;
                        break;
                    }

                    if (!param.Type.IsCompatibleWith (argument.Expression.ResultType))
                    {
                        matches = false;
                        break;
                    }
                }

                if (matches)
                {
                    // If a match is already held, CompareParameters decides: a negative result
                    // stops the search at once with -1, a positive one keeps the earlier match,
                    // and zero hands the place to this candidate. For a short argument with f(int)
                    // then f(long), comparing them gives 1 and f(int) stays; in the reverse order
                    // the result is 0 and f(int) replaces f(long).
                    if (best >= 0)
                    {
                        int comparison = CompareParameters (overloads.Members.GetAt (best).Parameters, candidate.Parameters);

                        if (comparison < 0)
                        {
                            return -1;
                        }

                        if (comparison > 0)
                        {
                            continue;
                        }
                    }

                    best = i;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Follows the same rules as SelectBestOverload but takes plain expressions, so there is no
    /// direction check.
    /// </summary>
    [HotPath]
    internal static int SelectBestMethod (IReadOnlyList <MethodSymbol> methods, IReadOnlyList <Expression> arguments)
    {
        int best = -1;

        for (int i = 0; i < methods.Length; i++)
        {
            MethodSymbol method = methods.GetAt (i);

            if (method.Parameters.Length >= arguments.Length)
            {
                bool matches = true;

                for (int j = 0; j < method.Parameters.Length; j++)
                {
                    ParameterInfo param = method.Parameters.GetAt (j);

                    if (j >= arguments.Length)
                    {
                        if (param.Symbol.Value2 != null)
                        {
                            continue;
                        }

                        matches = false;
                        break;
                    }

                    // The parameter type has to accept the argument's result type.
                    if (!param.Type.IsCompatibleWith (arguments.GetAt (j).ResultType))
                    {
                        matches = false;
                        break;
                    }
                }

                if (matches)
                {
                    if (best >= 0)
                    {
                        int comparison = CompareParameters (methods.GetAt (best).Parameters, method.Parameters);

                        if (comparison < 0)
                        {
                            return -1;
                        }

                        if (comparison > 0)
                        {
                            continue;
                        }
                    }

                    best = i;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Returns 0 when every left type accepts the right type in the same position (right is at
    /// least as specific, and identical lists land here), 1 when every right type accepts the left,
    /// and -1 when neither holds or the lengths differ.
    /// </summary>
    [HotPath]
    private static int CompareParameters (IReadOnlyList <ParameterInfo> left, IReadOnlyList <ParameterInfo> right)
    {
        if (left.Length != right.Length)
        {
            // Lists of different lengths cannot be ranked, so f(int) against f(int, int = default)
            // counts as ambiguous.
            return -1;
        }

        bool accepts = true;

        for (int i = 0; i < left.Length; i++)
        {
            if (!left.GetAt (i).Type.IsCompatibleWith (right.GetAt (i).Type))
            {
                accepts = false;
                break;
            }
        }

        if (accepts)
        {
            return 0;
        }

        accepts = true;

        for (int i = 0; i < left.Length; i++)
        {
            if (!right.GetAt (i).Type.IsCompatibleWith (left.GetAt (i).Type))
            {
                accepts = false;
                break;
            }
        }

        if (accepts)
        {
            return 1;
        }

        return -1;
    }

    /// <summary>
    /// The qualified flag limits the search to full-name lookups; the attribute flag also tries the
    /// ToAttributeName form of the name.
    /// </summary>
    internal static SymbolNode LookupQualifiedName (
        QualifiedName name, SymbolNode scope, bool qualified, bool attribute)
    {
        if (name.IsUnknown || scope == null)
        {
            return null;
        }

        // A global-prefixed name is stripped and then resolved only as a full name.
        if (name.IsGlobal)
        {
            return LookupQualifiedName (name.WithoutGlobal(), scope, true, attribute);
        }

        // Only an unqualified single-part name can be a type parameter; those of the property
        // scope are checked before those of the alias scope.
        bool simple = !qualified && name.PartCount == 1;
        SymbolNode found;

        if (simple)
        {
            TypeParameterConstraint typeParameter = FindTypeParameter (name.LastPart, scope.AsProperty as IPageSource);
            found = typeParameter;

            if (typeParameter != null)
            {
                return found;
            }
        }

        SymbolModifier alias;

        if ((alias = scope.AsAlias) != null)
        {
            if (simple)
            {
                TypeParameterConstraint typeParameter = FindTypeParameter (name.LastPart, alias as IPageSource);
                found = typeParameter;

                if (typeParameter != null)
                {
                    return found;
                }
            }
        }

        CodeUnit unit = scope.AsType;

        if (attribute)
        {
            // When the last part lacks the Attribute suffix, the ToAttributeName form is tried
            // before the name as written; that retry passes attribute false, so it cannot repeat.
            if (!name.LastPart.DisplayText.EndsWith ("Attribute"))
            {
                if ((found = LookupQualifiedName (name.ToAttributeName(), scope, qualified, false)) != null)
                {
                    return found;
                }
            }
        }

        if (qualified)
        {
            // As a full name, it matches the unit's own full name first, then any unit in the
            // library with that full name.
            if (unit != null && name.Equals (unit.FullName))
            {
                return unit.Declaration;
            }

            CodeLibrary library;

            if ((library = scope.AsField) != null)
            {
                CodeUnit match;

                if ((match = library.Units.GetValueOrDefault (name, null)) != null)
                {
                    return match.Declaration;
                }
            }
        }
        else
        {
            if (unit != null)
            {
                if (simple)
                {
                    // A simple name equal to the unit's own declaration name resolves to it.
                    if (name.LastPart.Equals (unit.Declaration.Name))
                    {
                        return unit.Declaration;
                    }
                }

                // Walks the enclosing namespaces from the innermost outward, so inside namespace
                // A.B the name C tries A.B.C and then A.C.
                for (QualifiedName space = unit.Namespace; !space.IsUnknown; space = space.Qualifier)
                {
                    found = LookupQualifiedName (space.AppendName (name), scope, true, false);

                    if (found != null)
                    {
                        return found;
                    }
                }

                // Each using is tried as a prefix, except one equal to the unit's namespace, since
                // the loop above already covered it.
                for (int i = 0; i < unit.Usings.Length; i++)
                {
                    QualifiedName usingName = unit.Usings.GetAt (i);

                    if (!usingName.Equals (unit.Namespace))
                    {
                        found = LookupQualifiedName (usingName.AppendName (name), scope, true, false);

                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }

            // As a last resort the name is taken as already fully qualified.
            found = LookupQualifiedName (name, scope, true, false);

            if (found != null)
            {
                return found;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first type parameter in the source's pages with an equal name, or null.
    /// </summary>
    [HotPath]
    private static TypeParameterConstraint FindTypeParameter (MethodName name, IPageSource source)
    {
        if (name.IsNull || source == null)
        {
            return null;
        }

        for (int i = 0; i < source.Pages.Length; i++)
        {
            TypeParameterConstraint typeParameter = source.Pages.GetAt (i);

            if (name.Equals (typeParameter.Name))
            {
                return typeParameter;
            }
        }

        return null;
    }

    /// <summary>
    /// A source holds at most one descriptor, which is returned only if its name matches.
    /// </summary>
    [HotPath]
    private static ConstantSymbol FindDescriptor (MethodName name, IDescriptorSource source)
    {
        if (name.IsNull || source == null)
        {
            return null;
        }

        ConstantSymbol descriptor = source.Descriptor;

        if (descriptor == null)
        {
            return null;
        }

        if (name.Equals (descriptor.Name))
        {
            return descriptor;
        }

        return null;
    }

    /// <summary>
    /// An empty list writes nothing and returns false; otherwise separators go between items only,
    /// and the result is true.
    /// </summary>
    internal static bool WriteAttributes (
        CodeWriter writer, ScopedSettings settings, IReadOnlyList <AttributeSymbol> attributes)
    {
        if (attributes.Length <= 0)
        {
            return false;
        }

        writer.WriteCode (true);
        writer.BeginList();

        for (int i = 0; i < attributes.Length; i++)
        {
            if (i > 0)
            {
                writer.WriteSeparator (true).WriteSpace (true);
            }

            attributes.GetAt (i).Emit (writer, settings);
        }

        writer.EndList();
        writer.WriteSeparator();

        return true;
    }

    /// <summary>
    /// A null text writes nothing; each line the parser yields is written with a "/// " prefix and
    /// its own newline.
    /// </summary>
    internal static void WriteDocComment (CodeWriter writer, string text)
    {
        if (text == null)
        {
            return;
        }

        writer.WriteCode (true);
        DocCommentParser comment = DocCommentParser.Parse (text);

        for (int i = 0; i < comment.LineCount; i++)
        {
            writer.WriteCode ("/// ", false).WriteCode (comment.GetLine (i), false).WriteNewLine (1);
        }

        writer.EndComment();
        writer.WriteSeparator();
    }

    /// <summary>
    /// Modifiers are always written in this fixed order, whatever order the flags were set in, each
    /// followed by a space, so Public|Static|ReadOnly gives "public static readonly ".
    /// </summary>
    internal static void WriteModifiers (CodeWriter writer, RenderFlags flags)
    {
        if ((flags & RenderFlags.Public) != 0)
        {
            writer.WriteCode ("public", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Protected) != 0)
        {
            writer.WriteCode ("protected", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Internal) != 0)
        {
            writer.WriteCode ("internal", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.New) != 0)
        {
            writer.WriteCode ("new", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Abstract) != 0)
        {
            writer.WriteCode ("abstract", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Virtual) != 0)
        {
            writer.WriteCode ("virtual", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Override) != 0)
        {
            writer.WriteCode ("override", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Sealed) != 0)
        {
            writer.WriteCode ("sealed", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Static) != 0)
        {
            writer.WriteCode ("static", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.ReadOnly) != 0)
        {
            writer.WriteCode ("readonly", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Volatile) != 0)
        {
            writer.WriteCode ("volatile", false).WriteSpace (true);
        }

        if ((flags & RenderFlags.Partial) != 0)
        {
            writer.WriteCode ("partial", false).WriteSpace (true);
        }
    }

    /// <summary>
    /// Unlike the other overloads this has no empty-list check, so WriteSpace and EndList are
    /// called even with no parameters.
    /// </summary>
    internal static void WriteAttributes (
        CodeWriter writer, ScopedSettings settings, IReadOnlyList <ParameterInfo> parameters)
    {
        writer.WriteSpace();

        for (int i = 0; i < parameters.Length; i++)
        {
            if (i > 0)
            {
                writer.WriteSeparator (true).WriteSpace (true);
            }

            parameters.GetAt (i).Emit (writer, settings);
        }

        writer.EndList();
    }

    /// <summary>
    /// An empty list writes nothing; otherwise items go between WriteCode and EndList with
    /// separators between them.
    /// </summary>
    internal static void WriteAttributes (
        CodeWriter writer, ScopedSettings settings, IReadOnlyList <TypeParameterConstraint> typeParameters)
    {
        if (typeParameters.Length == 0)
        {
            return;
        }

        writer.WriteCode();

        for (int i = 0; i < typeParameters.Length; i++)
        {
            if (i > 0)
            {
                writer.WriteSeparator (true).WriteSpace (true);
            }

            typeParameters.GetAt (i).Emit (writer, settings);
        }

        writer.EndList();
    }

    /// <summary>
    /// An empty list writes nothing; otherwise only type parameters with constraints are written,
    /// each on a new line.
    /// </summary>
    internal static void WriteTypeParameterConstraints (
        CodeWriter writer, ScopedSettings settings, IReadOnlyList <TypeParameterConstraint> typeParameters)
    {
        if (typeParameters.Length == 0)
        {
            return;
        }

        writer.WriteSeparator (1);
        // The settings change before the loop, so every Emit call below runs with
        // "type-parameter-where" set; Pop comes after the loop and has to stay there.
        settings.ResetScope();
        settings.SetBool ("type-parameter-where", true);

        for (int i = 0; i < typeParameters.Length; i++)
        {
            TypeParameterConstraint typeParameter = typeParameters.GetAt (i);

            if (typeParameter.HasConstraints)
            {
                writer.WriteNewLine (1);
                typeParameter.Emit (writer, settings);
            }
        }

        settings.Pop();
        writer.WriteCode (1);
    }

    #endregion internal methods
}
