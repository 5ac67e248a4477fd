/// <summary>
/// Models target.Name. Like InvocationExpression, it resolves its member inside IsPure and stores
/// it in node, which Node returns and from which ComputeResultType derives the type through
/// ResolveType. IsPure branches on what the target resolved to. A NamespaceGroup is extended by the
/// member name into a merged group or a code unit declaration. Otherwise SymbolLookup.FindParameter
/// is tried against the target as a ParameterList. Failing that, the name is looked up on a keyed
/// target's type, or on a SymbolModifier target directly. The name child is tagged MemberName,
/// which makes NamedCallExpression skip its own scope lookup.
/// </summary>
internal sealed class MemberAccessExpression : Expression, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    private readonly NamedCallExpression name;

    [ExpressionAttribute]
    private SymbolNode node;

    private readonly Expression target;

    [Indexed]
    public NamedCallExpression Name
    {
        get
        {
            return name;
        }
    }

    public override int Precedence
    {
        get
        {
            return 14;
        }
    }

    public override SymbolNode Node
    {
        get
        {
            return node;
        }
    }

    [Indexed]
    public Expression Target
    {
        get
        {
            return target;
        }
    }

    public MemberAccessExpression(Expression accessTarget, NamedCallExpression memberName)
    {
        target = SymbolFinder<Expression>.SubstituteIn(accessTarget, this);
        name = SymbolFinder<NamedCallExpression>.SubstituteIn(memberName, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        return new MemberAccessExpression(target, name);
    }

    public RuleFlags GetFlags(Expression child)
    {
        if (child == name)
        {
            return RuleFlags.MemberName;
        }

        if (child == target)
        {
            return RuleFlags.MemberTarget;
        }

        return RuleFlags.None;
    }

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.AtMember("Target", target);
        errors.AtMember("Name", name);
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        // Anything that is not a primary form is wrapped, as in (a + b).Length.
        target.WriteOperand(writer, settings, Precedence);
        writer.Dot();
        name.Emit(writer, settings);
    }

    protected override TypeSymbol ComputeResultType()
    {
        return ResolveType(Node);
    }

    protected override bool IsPure()
    {
        bool result = ExpressionHelper.AllPure(target, name, null);

        SymbolNode overload = target.Node;
        NamespaceGroup oVariableType;
        IKeyedSource oTypeType;

        SymbolModifier oMemberResolved;
        if ((oVariableType = overload as NamespaceGroup) != null)
        {
            // AsField supplies the CodeLibrary to search; without one the namespace branch cannot
            // resolve and returns false.
            CodeLibrary oVariablesToSearch = AsField;
            if (oVariablesToSearch == null)
            {
                return false;
            }

            QualifiedName oSearchNS = oVariableType.Name.AppendPart(name.SymbolName);
            NamespaceGroup oFilteredResult = null;
            // For each namespace in the group, the library node named after that namespace plus
            // the member name is fetched. Matches are gathered into one new NamespaceGroup, which
            // is created only on the first match.
            for (int i = 0; i < oVariableType.Members.Length; i++)
            {
                var oMemberSearch = oVariablesToSearch.Nodes;
                var ctx = oVariableType.Members.GetAt(i).Name;
                NamespaceNode oMember = oMemberSearch.GetValueOrDefault(ctx.AppendPart(name.SymbolName), null);
                if (oMember != null)
                {
                    if (oFilteredResult == null)
                    {
                        oFilteredResult = new NamespaceGroup(oSearchNS, null);
                    }

                    oFilteredResult.AddMember(oMember);
                }
            }

            CodeUnit oNamespaceSearch = oVariablesToSearch.Units.GetValueOrDefault(oSearchNS, null);
            // A code unit with the combined name is used only when no namespace node matched; a
            // merged group takes priority over it.
            if (oNamespaceSearch != null && oFilteredResult == null)
            {
                node = oNamespaceSearch.Declaration;
                return result;
            }
            else if (oFilteredResult != null)
            {
                node = oFilteredResult;
                return result;
            }
            else
            {
                return false;
            }
        }
        else if ((node = SymbolLookup.FindParameter(name.SymbolName, overload as ParameterList)) != null)
        {
            // The parameter found by the condition above is already stored in node.
            return result;
        }
        else if ((oTypeType = overload as IKeyedSource) != null)
        {
            // On a keyed target, the member name is looked up on the key type, and the search
            // continues only if the match is a SymbolModifier.
            oMemberResolved = oTypeType.Key.FindImplementation(name) as SymbolModifier;
        }
        else
        {
            oMemberResolved = overload as SymbolModifier;
        }

        if (oMemberResolved != null)
        {
            // FindMember is the final step for both the keyed branch and the SymbolModifier
            // branch; a miss leaves IsPure returning false.
            if ((node = SymbolLookup.FindMember(name.SymbolName, oMemberResolved)) != null)
            {
                return result;
            }
        }

        return false;
    }
}
