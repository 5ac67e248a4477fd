
/// <summary>
/// Translates a parsed source model into a second node tree: a compilation unit with its
/// declarations, members, statements, expressions, types and XML documentation. The public
/// extension methods are the entry points and dispatch on the runtime type of their input, handing
/// each case to a private Convert overload, which in turn calls back into ConvertType, ConvertName,
/// ConvertStatement or ConvertStatements for nested parts. The recursion runs in one pass, from
/// ConvertNamespace through ConvertTypeMember and ConvertMemberDeclaration down to single literals
/// and doc-comment text nodes. Most converters copy the source position onto the new node with
/// SetScope before returning it. Any input kind with no mapping ends the conversion with the error
/// built by Unsupported.
/// </summary>
internal static class ErrorFactory2
{
    public static HeaderNode ConvertNamespace(this CodeUnit unit, FilePath path)
    {
        // The file path, the namespace name and the using names each go into their own slot of the
        // header, so a unit with no usings still produces a complete header with an empty
        // parameter list.
        var header = new HeaderNode();
        header.Signature.Target = path;
        var names = header.Modifiers.Target;
        names.Names.Target = (Context)unit.Namespace.ToString();
        // Only the unit's single declaration is converted. Its members, nested groups and
        // documentation are reached recursively through ConvertTypeMember.
        names.Items.Add(ConvertTypeMember(unit.Declaration));
        // Usings are added in source order, one TypeOperand per using, holding the using's text as
        // written.
        foreach (var usingName in unit.Usings)
        {
            var operand = new TypeOperand();
            operand.Operand.Target = (Context)usingName.ToString();
            header.Parameters.Add(operand);
        }

        return header;
    }

    /// <summary>
    /// Maps a documentation contract to a node wrapped in an ItemListNode. Comparisons become
    /// binary expressions, intervals become a pair of bounds, and the four simple contracts each
    /// map to their own node type. Any other contract throws.
    /// </summary>
    public static ItemListNode ConvertExpression(this ContractExpression expression)
    {
        Statement3 node;
        if (expression is ContractCompare compare)
        {
            var binary = new BinaryExpression3();
            node = binary;
            binary.Operand.Target = Convert(compare.Operand);
            // IsGreater chooses the direction and IsOrEqual chooses whether equality is included.
            // For example, IsGreater false with IsOrEqual true gives LessThanOrEqual.
            if (compare.IsGreater)
            {
                binary.Operator.Value = compare.IsOrEqual ? BinaryOperator.GreaterThanOrEqual : BinaryOperator.GreaterThan;
            }
            else
            {
                binary.Operator.Value = compare.IsOrEqual ? BinaryOperator.LessThanOrEqual : BinaryOperator.LessThan;
            }
        }
        else if (expression is ContractInterval interval)
        {
            var sequence = new Sequence();
            node = sequence;
            // Both bounds go through Convert(ContractOperand), so each bound may be a literal, a
            // dotted name or a sum, and any other operand throws there.
            sequence.First.Target = Convert(interval.Minimum);
            sequence.Second.Target = Convert(interval.Maximum);
        }
        else if (expression is ContractSimple simple)
        {
            // ContractSimple values are compared by reference against the four known instances,
            // and any other instance falls through to the throw.
            if (simple == ContractSimple.NotEmpty)
            {
                node = new BreakStatement();
            }
            else if (simple == ContractSimple.NotNull)
            {
                node = new ContinueStatement();
            }
            else if (simple == ContractSimple.Pow2)
            {
                node = new ReturnStatement2();
            }
            else if (simple == ContractSimple.Pow2Plus1)
            {
                node = new ThrowStatement2();
            }
            else
            {
                throw Unsupported(expression);
            }
        }
        else
        {
            throw Unsupported(expression);
        }

        return new ItemListNode { Items = { Target = node } };
    }

    /// <summary>
    /// Builds the declaration node for a type-level symbol in two phases. The first phase creates a
    /// kind-specific node and fills its members, and the second fills the shared attributes,
    /// documentation, modifiers and name. A symbol that is not an enumeration, delegate or class
    /// throws before any shared part is set.
    /// </summary>
    public static DeclarationBase ConvertTypeMember(this SymbolModifier symbol)
    {
        DeclarationBase declaration;
        if (symbol is ParameterList enumeration)
        {
            var overloads = new OverloadSet2();
            declaration = overloads;
            // Each enumeration member becomes a constant whose value is parsed from the member's
            // value text with int.Parse. Text that is not a plain Int32 in the current culture,
            // such as a hexadecimal literal or a value above int.MaxValue, makes int.Parse throw.
            foreach (var member in enumeration.Members)
            {
                var constant = new ConstantExpression();
                // Member documentation is converted with isProperty false, so a value tag on a
                // member ends up in the group's Pair slot.
                constant.Declarations.Target = member.Documentation?.ConvertTypeDeclarationBody(false);
                constant.Name.Target = member.Name.ToString();
                constant.IntValue.Value = int.Parse(member.Value.ToString());
                overloads.Overloads.Add(constant);
            }
        }
        else if (symbol is DelegateSymbol delegateSymbol)
        {
            var type = new TypeSymbol3();
            declaration = type;
            // Delegate parameters are added in declaration order, and the return type is resolved
            // through ConvertName, which throws for any type kind it does not map.
            foreach (var parameter in delegateSymbol.Parameters)
            {
                type.modifiers.Add(Convert(parameter));
            }

            type.lookup.Target = ConvertName(delegateSymbol.ReturnType);
            foreach (var typeParameter in delegateSymbol.TypeParameters)
            {
                // Type parameters are added to the declaration's ChildNodes, not to a dedicated
                // type-parameter slot.
                declaration.ChildNodes.Add(Convert(typeParameter));
            }
        }
        else if (symbol is ClassSymbol classSymbol)
        {
            // Kind splits class symbols three ways. A negative value builds a StructDeclaration,
            // zero builds a ClassSymbol2 and a positive value builds an AnnotatedNode. Only the
            // struct branch stores member groups in Members; the other two store them in
            // AttributeLists.
            if (classSymbol.Kind < 0)
            {
                var structDeclaration = new StructDeclaration();
                declaration = structDeclaration;
                foreach (var baseType in classSymbol.BaseTypes)
                {
                    structDeclaration.BaseTypes.Add(Convert(baseType));
                }

                foreach (var group in classSymbol.MemberGroups)
                {
                    structDeclaration.Members.Add(Convert(group));
                }
            }
            else
            {
                var typeSymbol = classSymbol.Kind == 0 ? (TypeSymbol2)new ClassSymbol2() : new AnnotatedNode();
                declaration = typeSymbol;
                foreach (var baseType in classSymbol.BaseTypes)
                {
                    typeSymbol.BaseTypes.Add(Convert(baseType));
                }

                foreach (var group in classSymbol.MemberGroups)
                {
                    typeSymbol.AttributeLists.Add(Convert(group));
                }
            }

            // This step runs after either branch, so type parameters are attached the same way to
            // structs and to both class kinds.
            foreach (var typeParameter in classSymbol.TypeParameters)
            {
                declaration.ChildNodes.Add(Convert(typeParameter));
            }
        }
        else
        {
            throw Unsupported(symbol);
        }

        // Attributes, documentation, modifiers and name are set after the kind-specific part.
        // Documentation is optional, and when it is missing ImplementsList is left null.
        foreach (var attribute in symbol.Attributes)
        {
            declaration.Attributes.Add(Convert(attribute));
        }

        declaration.ImplementsList.Target = symbol.Documentation?.ConvertTypeDeclarationBody(false);
        declaration.Modifiers.Value = Convert(symbol.Modifiers);
        declaration.Name.Target = symbol.Name.ToString();
        return declaration;
    }

    /// <summary>
    /// Converts an expression by testing its runtime type in a fixed order and calling the matching
    /// Convert overload. If the source marks the expression as needing parentheses, the converted
    /// node is wrapped in a Forwarder, so the grouping survives in the output tree.
    /// </summary>
    public static CallableSymbol ConvertType(this Expression expression)
    {
        CallableSymbol result;
        if (expression is BinaryExpression binary)
        {
            result = Convert(binary);
        }
        else if (expression is InvocationExpression invocation)
        {
            result = Convert(invocation);
        }
        else if (expression is CastExpression cast)
        {
            result = Convert(cast);
        }
        else if (expression is DefaultExpression defaultExpression)
        {
            result = Convert(defaultExpression);
        }
        else if (expression is ConditionalExpression conditional)
        {
            result = Convert(conditional);
        }
        else if (expression is IndexExpression index)
        {
            result = Convert(index);
        }
        else if (expression is LiteralExpression literal)
        {
            result = Convert(literal);
        }
        else if (expression is MemberAccessExpression memberAccess)
        {
            result = Convert(memberAccess);
        }
        else if (expression is NamedCallExpression namedCall)
        {
            result = Convert(namedCall);
        }
        else if (expression is ArrayCreation arrayCreation)
        {
            result = Convert(arrayCreation);
        }
        else if (expression is UnaryExpression unary)
        {
            result = Convert(unary);
        }
        else
        {
            throw Unsupported(expression);
        }

        // The Forwarder wrapper is applied to the converted node after conversion. The node's own
        // scope was already set by its converter, and the wrapper itself is given no scope here.
        if (expression.NeedsParentheses)
        {
            return new Forwarder { Target = { Target = result } };
        }
        else
        {
            return result;
        }
    }

    /// <summary>
    /// Builds the member node for one entry of a member group. Each member kind fills its own
    /// slots, and then the common attributes, documentation, type, modifiers and name are added.
    /// isProperty is passed on to the documentation conversion so that a property's value tag
    /// becomes a named item.
    /// </summary>
    public static Symbol ConvertMemberDeclaration(this MemberEntry member)
    {
        var isProperty = false;
        Symbol symbol;
        if (member is ConstantMember constant)
        {
            var empty = new EmptyMember();
            symbol = empty;
            // A constant member keeps only its value expression here; the name and type come from
            // the common steps below.
            empty.Arguments.Target = ConvertType(constant.Constant.Value2);
        }
        else if (member is MethodSymbol method)
        {
            var initializer = new ConstructorInitializer();
            symbol = initializer;
            // A method passes null as the origin, so a method without a body gets a node with
            // IsDocumented set and no scope. Overload candidates and properties pass themselves
            // instead, and their empty bodies take the member's scope.
            initializer.Attributes2.Target = Convert(method.Body, null);
            foreach (var parameter in method.Parameters)
            {
                initializer.MemberSet.Add(Convert(parameter));
            }

            // The initializer kind is set only when base arguments exist. A method with an empty
            // BaseArguments list keeps the default kind, and its BaseArguments stays empty.
            if (method.BaseArguments.Count > 0)
            {
                initializer.Initializer.Value = InitializerKind.Base;
                foreach (var argument in method.BaseArguments)
                {
                    initializer.BaseArguments.Add(ConvertType(argument));
                }
            }
        }
        else if (member is StructField field)
        {
            var scope = new OwnerScope();
            symbol = scope;
            // A field without an initializer leaves CallableRef null instead of failing.
            scope.CallableRef.Target = field.Variable.Value2?.ConvertType();
        }
        else if (member is OverloadCandidate candidate)
        {
            var classSymbol = new ClassSymbol3();
            symbol = classSymbol;
            classSymbol.Attributes2.Target = Convert(candidate.Body, candidate);
            foreach (var parameter in candidate.Parameters)
            {
                classSymbol.MemberSet.Add(Convert(parameter));
            }

            foreach (var typeParameter in candidate.TypeParameters)
            {
                classSymbol.TypeParameters2.Add(Convert(typeParameter));
            }

            var op = candidate.Operator;
            // An operator candidate gets a name made from "operator_" and the operator value's
            // text, plus a full name made from the candidate's name minus its first nine
            // characters. Setting Name here means the common step at the end skips it.
            // Substring(9) throws if the candidate's name text is shorter than nine characters.
            if (op != 0)
            {
                classSymbol.Name.Target = "operator_" + op.ToString();
                classSymbol.FullName.Target = candidate.Name.ToString().Substring(9);
            }
        }
        else if (member is PropertySymbol property)
        {
            isProperty = true;
            var value = new ValueNode2();
            symbol = value;
            // Access picks which accessors to convert. Zero converts both, a positive value
            // converts only the getter and a negative value converts only the setter. For example,
            // Access 1 leaves RightBinding unset.
            if (property.Access >= 0)
            {
                value.LeftBinding.Target = Convert(property.GetterBody, property);
            }

            if (property.Access <= 0)
            {
                value.RightBinding.Target = Convert(property.SetterBody, property);
            }

            // The initializer is converted only when present, so a property without one leaves
            // ValueBinding null.
            if (property.Initializer != null)
            {
                value.ValueBinding.Target = Convert(property.Initializer);
            }
        }
        else
        {
            throw Unsupported(member);
        }

        foreach (var attribute in member.Attributes)
        {
            symbol.Attributes.Add(Convert(attribute));
        }

        symbol.Declarations.Target = member.Documentation?.ConvertTypeDeclarationBody(isProperty);
        symbol.Scope4.Target = ConvertName(member.Type);
        symbol.Modifiers.Value = Convert(member.Modifiers);
        // IsDefault is checked so that a name already set for an operator above is not replaced
        // with the member's own name.
        if (symbol.Name.IsDefault)
        {
            symbol.Name.Target = member.Name.ToString();
        }

        return symbol;
    }

    /// <summary>
    /// Dispatches a single statement to its converter by runtime type. A CommentBlock reached here
    /// must have exactly one line, because multi-line comments are handled only by
    /// ConvertStatements.
    /// </summary>
    public static Statement2 ConvertStatement(this Statement statement)
    {
        if (statement is Block block)
        {
            return Convert(block, null);
        }
        else if (statement is AnnotatedStatement annotated)
        {
            return Convert(annotated);
        }
        else if (statement is CommentBlock comment)
        {
            return Convert(comment);
        }
        else if (statement is DebugBlock debug)
        {
            return Convert(debug);
        }
        else if (statement is DoWhileStatement doWhile)
        {
            return Convert(doWhile);
        }
        else if (statement is ExpressionStatement expression)
        {
            return Convert(expression);
        }
        else if (statement is ForStatement forStatement)
        {
            return Convert(forStatement);
        }
        else if (statement is ForEachStatement forEach)
        {
            return Convert(forEach);
        }
        else if (statement is IfStatement ifStatement)
        {
            return Convert(ifStatement);
        }
        else if (statement is ReturnStatement returnStatement)
        {
            return Convert(returnStatement);
        }
        else if (statement is JumpStatement jump)
        {
            return Convert(jump);
        }
        else if (statement is SwitchStatement switchStatement)
        {
            return Convert(switchStatement);
        }
        else if (statement is ThrowStatement throwStatement)
        {
            return Convert(throwStatement);
        }
        else if (statement is TryStatement tryStatement)
        {
            return Convert(tryStatement);
        }
        else if (statement is VariableStatement variable)
        {
            return Convert(variable);
        }
        else if (statement is WhileStatement whileStatement)
        {
            return Convert(whileStatement);
        }
        else
        {
            throw Unsupported(statement);
        }
    }

    /// <summary>
    /// Appends converted statements to target in source order. A comment block becomes one
    /// NamedNode per line, with no scope set, so a three-line comment adds three nodes. Every other
    /// statement goes through ConvertStatement.
    /// </summary>
    public static void ConvertStatements(this IMaskedSource source, ItemList<Statement2> target)
    {
        foreach (var statement in source.Masks)
        {
            if (statement is CommentBlock comment)
            {
                for (var i = 0; i < comment.Lines.Count; i++)
                {
                    target.Add(new NamedNode { Name = { Target = comment.Lines.GetLine(i) } });
                }
            }
            else
            {
                target.Add(ConvertStatement(statement));
            }
        }
    }

    /// <summary>
    /// Resolves a source type to a lookup node. Arrays, named value types and predefined types are
    /// the only kinds accepted, and anything else throws.
    /// </summary>
    public static LookupResult ConvertName(this TypeSymbol type)
    {
        if (type is ArrayType arrayType)
        {
            return Convert(arrayType);
        }
        else if (type is ValueTypeNode valueType)
        {
            return Convert(valueType);
        }
        else if (type is PredefinedType predefined)
        {
            LookupResult result = Convert(predefined);
            // Convert(PredefinedType) sets no scope itself, so the scope is taken from the type
            // here.
            result.SetScope(type);
            return result;
        }
        else
        {
            throw Unsupported(type);
        }
    }

    /// <summary>
    /// Turns a documentation comment into a FilterGroupNode. Exceptions, parameters, remarks,
    /// see-also references and the summary each fill their own slot. The value tag goes to
    /// NamedItems as "value" for properties and to Pair for everything else, so the same comment
    /// lands in different slots depending on isProperty.
    /// </summary>
    public static FilterGroupNode ConvertTypeDeclarationBody(this DocComment comment, bool isProperty)
    {
        var group = new FilterGroupNode();
        foreach (var exception in comment.Exceptions)
        {
            var member = new MemberSourceNode();
            member.Members.Target = (Context)exception.Cref.ToString();
            // Exception and parameter content must contain exactly one block, or
            // Convert(DocBlockContent) throws.
            Convert(exception.Content, member.Nested);
            group.Members.Add(member);
        }

        foreach (var parameter in comment.Parameters)
        {
            var item = new NamedItemNode();
            item.NameLookup.Target = parameter.Name.ToString();
            // A parameter without a contract leaves Key null. A contract that ConvertExpression
            // cannot map throws.
            item.Key.Target = parameter.Contract?.ConvertExpression();
            Convert(parameter.Content, item.Child);
            group.NamedItems.Add(item);
        }

        if (isProperty && comment.Value != null)
        {
            var item = new NamedItemNode();
            item.NameLookup.Target = "value";
            item.Key.Target = comment.Value.Contract?.ConvertExpression();
            Convert(comment.Value.Content, item.Child);
            group.NamedItems.Add(item);
        }

        // Remarks are optional. Summary, by contrast, is read without a null check below, so every
        // comment passed in must have one.
        if (comment.Remarks != null)
        {
            foreach (var paragraph in comment.Remarks.Blocks)
            {
                group.Primary.Add(Convert(paragraph));
            }
        }

        // The second value check is the mirror of the first. Exactly one of the two value branches
        // runs when a value tag is present, and neither runs when it is absent.
        if (!isProperty && comment.Value != null)
        {
            group.Pair.Target = Convert(comment.Value);
        }

        foreach (var seeAlso in comment.SeeAlsoList)
        {
            var lookup = new TypeLookupNode();
            lookup.Lookup.Target = Convert(seeAlso.Reference);
            group.Types.Add(lookup);
        }

        foreach (var paragraph in comment.Summary.Blocks)
        {
            group.Secondary.Add(Convert(paragraph));
        }

        return group;
    }

    /// <summary>
    /// Builds the error that callers throw. The message carries the runtime type name of the node,
    /// or the text "&lt;null&gt;" when the node is null, so even an unexpected null input produces
    /// a readable error.
    /// </summary>
    private static ContextErrors Unsupported(SymbolNode node)
    {
        return ContextErrors.Unsupported(node?.GetType().Name ?? "<null>");
    }

    /// <summary>
    /// Each attribute argument is converted as an ordinary expression through ConvertType, in
    /// order, after the attribute name is stored.
    /// </summary>
    private static AttributedSymbol Convert(this AttributeSymbol attribute)
    {
        var result = new AttributedSymbol();
        result.AttributeTable.Target = attribute.Name.ToString();
        foreach (var argument in attribute.Arguments)
        {
            result.Members.Add(ConvertType(argument));
        }

        result.SetScope(attribute);
        return result;
    }

    /// <summary>
    /// Converts one contract operand into an expression. Only addition of two operands, integer
    /// literals and non-global dotted names are accepted, and any other case throws.
    /// </summary>
    private static Expression2 Convert(this ContractOperand operand)
    {
        if (operand is ContractBinary binary)
        {
            var conditional = new ConditionalExpression2();
            conditional.Condition.Target = Convert(binary.Left);
            conditional.Alternative.Target = Convert(binary.Right);
            // Only operator value 0 is mapped, to Add; any other value throws after both sides
            // have already been converted.
            if (binary.Operator == 0)
            {
                conditional.Separator.Value = ArithmeticOperator.Add;
            }
            else
            {
                throw Unsupported(operand);
            }

            conditional.SetScope(operand);
            return conditional;
        }
        else if (operand is ContractLiteral literal)
        {
            // A literal is accepted only if casting it to int leaves its value unchanged. A value
            // outside the int range, or one with a fractional part, throws instead of being
            // silently truncated.
            if (literal.Value != (int)literal.Value)
            {
                throw Unsupported(operand);
            }
            else
            {
                var integer = new IntegerExpression { Value = { Value = (int)literal.Value } };
                integer.SetScope(operand);
                return integer;
            }
        }
        else if (operand is ContractName name)
        {
            // A name written with the global prefix is rejected before any part is read.
            if (name.Source.IsGlobal)
            {
                throw Unsupported(operand);
            }

            // Parts are chained from left to right. For a.b.c, the result is the ChildSequence for
            // a, wrapped in a TypedExpression with b, which is in turn wrapped in a
            // TypedExpression with c.
            var first = name.Source.GetPart(0);
            Expression2 result = new ChildSequence { Items = { Target = (Context)first.ToString() } };
            for (var i = 1; i < name.Source.PartCount; i++)
            {
                var part = name.Source.GetPart(i);
                result = new TypedExpression(result, (Context)part.ToString());
            }

            result.SetScope(operand);
            return result;
        }

        throw Unsupported(operand);
    }

    /// <summary>
    /// Converts a binary source expression. The as and is operators become type-test nodes whose
    /// right side is reparsed as a type. Every other operator is first mapped to either an
    /// assignment operator or a binary operator, and an operator that maps to neither throws.
    /// </summary>
    private static CallableSymbol Convert(this BinaryExpression binary)
    {
        AssignOperator? assignOperator = null;
        BinaryOperator? binaryOperator = null;
        switch (binary.Operator)
        {
        case Level.As:
            // The right operand of as and is is turned back into text and parsed with
            // TypeSymbol.Parse, so it must be text that parses as a type.
            var wrapped = new WrappedExpression { Inner = { Target = ConvertType(binary.Left) }, Reference = { Target = ConvertName(TypeSymbol.Parse(binary.Right.ToString())) } };
            wrapped.SetScope(binary);
            return wrapped;
        case Level.Is:
            var forwarding = new ForwardingSymbol { Inner = { Target = ConvertType(binary.Left) }, TypeMap = { Target = ConvertName(TypeSymbol.Parse(binary.Right.ToString())) } };
            forwarding.SetScope(binary);
            return forwarding;
        default:
            // At most one of the two nullable operators is set. Compound assignments such as +=
            // set only assignOperator, and arithmetic, logical and comparison operators set only
            // binaryOperator.
            switch (binary.Operator)
            {
            case Level.Assign: assignOperator = AssignOperator.Assign; break;
            case Level.AddAssign: assignOperator = AssignOperator.Add; break;
            case Level.SubtractAssign: assignOperator = AssignOperator.Subtract; break;
            case Level.MultiplyAssign: assignOperator = AssignOperator.Multiply; break;
            case Level.DivideAssign: assignOperator = AssignOperator.Divide; break;
            case Level.ModuloAssign: assignOperator = AssignOperator.Modulo; break;
            case Level.AndAssign: assignOperator = AssignOperator.And; break;
            case Level.OrAssign: assignOperator = AssignOperator.Or; break;
            case Level.ExclusiveOrAssign: assignOperator = AssignOperator.ExclusiveOr; break;
            case Level.LeftShiftAssign: assignOperator = AssignOperator.LeftShift; break;
            case Level.RightShiftAssign: assignOperator = AssignOperator.RightShift; break;
            case Level.Add: binaryOperator = BinaryOperator.Add; break;
            case Level.Subtract: binaryOperator = BinaryOperator.Subtract; break;
            case Level.Multiply: binaryOperator = BinaryOperator.Multiply; break;
            case Level.Divide: binaryOperator = BinaryOperator.Divide; break;
            case Level.Modulo: binaryOperator = BinaryOperator.Modulo; break;
            case Level.BitwiseAnd: binaryOperator = BinaryOperator.BitwiseAnd; break;
            case Level.BitwiseOr: binaryOperator = BinaryOperator.BitwiseOr; break;
            case Level.ExclusiveOr: binaryOperator = BinaryOperator.ExclusiveOr; break;
            case Level.LeftShift: binaryOperator = BinaryOperator.LeftShift; break;
            case Level.RightShift: binaryOperator = BinaryOperator.RightShift; break;
            case Level.LogicalAnd: binaryOperator = BinaryOperator.LogicalAnd; break;
            case Level.LogicalOr: binaryOperator = BinaryOperator.LogicalOr; break;
            case Level.Equal: binaryOperator = BinaryOperator.Equal; break;
            case Level.NotEqual: binaryOperator = BinaryOperator.NotEqual; break;
            case Level.LessThan: binaryOperator = BinaryOperator.LessThan; break;
            case Level.LessThanOrEqual: binaryOperator = BinaryOperator.LessThanOrEqual; break;
            case Level.GreaterThan: binaryOperator = BinaryOperator.GreaterThan; break;
            case Level.GreaterThanOrEqual: binaryOperator = BinaryOperator.GreaterThanOrEqual; break;
            }

            // Assignments are checked first, so x += 1 becomes a MaxSizeExpression holding the
            // target, the Add assign operator and the right-hand value.
            if (assignOperator.HasValue)
            {
                var assignment = new MaxSizeExpression { Rank = { Target = ConvertType(binary.Left) }, Sizes = { Value = assignOperator.Value }, Bound = { Target = ConvertType(binary.Right) } };
                assignment.SetScope(binary);
                return assignment;
            }
            else if (binaryOperator.HasValue)
            {
                var operation = new BinaryExpression2 { Left = { Target = ConvertType(binary.Left) }, Operator = { Value = binaryOperator.Value }, Right = { Target = ConvertType(binary.Right) } };
                operation.SetScope(binary);
                return operation;
            }
            else
            {
                throw Unsupported(binary);
            }
        }
    }

    /// <summary>
    /// Converts the call target and then each argument's expression, in order. The GroupNode2
    /// holding them is wrapped in a MemberGroup2, and only the outer node receives the scope.
    /// </summary>
    private static MemberGroup2 Convert(this InvocationExpression invocation)
    {
        var group = new GroupNode2();
        group.Items.Target = ConvertType(invocation.Target);
        foreach (var argument in invocation.Arguments)
        {
            group.Candidates.Add(ConvertType(argument.Expression));
        }

        var result = new MemberGroup2 { Scope5 = { Target = group } };
        result.SetScope(invocation);
        return result;
    }

    private static ReferenceExpression Convert(this CastExpression cast)
    {
        var result = new ReferenceExpression { Reference = { Target = ConvertName(cast.Type) }, Inner = { Target = ConvertType(cast.Expression2) } };
        result.SetScope(cast);
        return result;
    }

    private static LeafNode Convert(this DefaultExpression defaultExpression)
    {
        var result = new LeafNode { Reference = { Target = ConvertName(defaultExpression.Type) } };
        result.SetScope(defaultExpression);
        return result;
    }

    private static TernaryOperation Convert(this ConditionalExpression conditional)
    {
        var result = new TernaryOperation { Condition = { Target = ConvertType(conditional.Condition) }, ElsePart = { Target = ConvertType(conditional.ValueTrue) }, ThenPart = { Target = ConvertType(conditional.ValueFalse) } };
        result.SetScope(conditional);
        return result;
    }

    private static BinaryOperation Convert(this IndexExpression index)
    {
        var result = new BinaryOperation { RightOperand = { Target = ConvertType(index.Target) }, LeftOperand = { Target = ConvertType(index.Index) } };
        result.SetScope(index);
        return result;
    }

    private static CallableSymbol Convert(this LiteralExpression literalExpression)
    {
        // The base and this keywords return fresh nodes without a scope. Every other literal value
        // goes through Convert(Literal) and is scoped.
        if (literalExpression.Literal == LiteralValues.Base)
        {
            return new LazyEvaluatedExpression();
        }
        else if (literalExpression.Literal == LiteralValues.This)
        {
            return new ThisExpression();
        }
        else
        {
            var result = new ReferenceLeaf { target = { Target = Convert(literalExpression.Literal) } };
            result.SetScope(literalExpression);
            return result;
        }
    }

    private static CallableSymbol Convert(this MemberAccessExpression access)
    {
        // A member target with type arguments is a generic type named with its namespace
        // (Demo.Box<Calc>.Make()): a name of the type as written, like a member target's
        // NamedCallExpression, whose type arguments the enclosing access copies.
        if (access.Name.Arguments.Count > 0 && access.Role == RuleFlags.MemberTarget)
        {
            var type = new TypeArgument { Argument = { Target = (Context)(access.Target + "." + access.Name.SymbolName) } };
            type.SetScope(access);
            return type;
        }

        // Apart from the member-target case above, type arguments are allowed only when the access
        // is marked as a generic call; in any other role they throw.
        if (access.Name.Arguments.Count > 0 && access.Role != RuleFlags.Generic)
        {
            throw Unsupported(access);
        }

        var result = new NamedReference();
        result.namedMembers.Target = access.Name.SymbolName.ToString();
        result.Qualifier.Target = ConvertType(access.Target);
        // The target's type arguments are placed on this node's Arguments. For
        // Demo.Box<Calc>.Make, the Calc argument comes from the inner access and lands on the
        // outer NamedReference.
        if (access.Target is NamedCallExpression namedCall)
        {
            foreach (var argument in namedCall.Arguments)
            {
                result.Arguments.Add(ConvertName(argument));
            }
        }

        if (access.Target is MemberAccessExpression memberAccess)
        {
            foreach (var argument in memberAccess.Name.Arguments)
            {
                result.Arguments.Add(ConvertName(argument));
            }
        }

        // A called member's own type arguments (c.Make<Calc>()) have their own slot.
        if (access.Role == RuleFlags.Generic)
        {
            foreach (var argument in access.Name.Arguments)
            {
                result.MemberArguments.Add(ConvertName(argument));
            }
        }

        result.SetScope(access);
        return result;
    }

    /// <summary>
    /// Converts a bare name to a TypeArgument. Type arguments are allowed only in the Generic and
    /// MemberTarget roles, and only Generic copies them here. For MemberTarget they are left for
    /// the enclosing member access to copy.
    /// </summary>
    private static TypeArgument Convert(this NamedCallExpression namedCall)
    {
        if (namedCall.Arguments.Count > 0 && namedCall.Role != RuleFlags.Generic && namedCall.Role != RuleFlags.MemberTarget)
        {
            throw Unsupported(namedCall);
        }

        var result = new TypeArgument { Argument = { Target = (Context)namedCall.SymbolName.ToString() } };
        if (namedCall.Role == RuleFlags.Generic)
        {
            foreach (var argument in namedCall.Arguments)
            {
                result.Arguments.Add(ConvertName(argument));
            }
        }

        result.SetScope(namedCall);
        return result;
    }

    /// <summary>
    /// Array creations and object creations use separate nodes. A creation flagged as neither
    /// throws.
    /// </summary>
    private static CallableSymbol Convert(this ArrayCreation creation)
    {
        if (creation.IsArrayType)
        {
            // The cast requires the creation's type to be an ArrayType whenever IsArrayType is
            // set; any other type makes the cast throw InvalidCastException.
            var arrayType = (ArrayType)creation.Type;
            var result = new CompositeExpression();
            result.Result.Target = ConvertName(arrayType.ElementType);
            if (creation.Arguments == null)
            {
                // Example: for a rank-2 creation with no initializer, Position is 1 and Receiver
                // holds the one length expression.
                result.Position.Value = arrayType.Rank - 1;
                result.Receiver.Target = ConvertType(creation.Length);
            }
            else
            {
                // With an initializer, the element type is wrapped Rank - 1 times. A rank-3
                // creation, for example, gets two ArrayTypeReference wrappers around the element
                // type.
                for (var i = 1; i < arrayType.Rank; i++)
                {
                    result.Result.Target = new ArrayTypeReference { Element = { Target = result.Result.Target } };
                }

                foreach (var argument in creation.Arguments)
                {
                    result.Arguments.Add(ConvertType(argument));
                }
            }

            result.SetScope(creation);
            return result;
        }
        else if (creation.IsNotArrayType)
        {
            var overloads = new OverloadSet3();
            // The cast throws unless the converted type is a TypeReference, which is what
            // Convert(ValueTypeNode) and the object and string cases produce.
            overloads.Source.Target = (TypeReference)ConvertName(creation.Type);
            foreach (var argument in creation.Arguments)
            {
                overloads.Alternatives.Add(ConvertType(argument));
            }

            overloads.SetScope(creation);
            return overloads;
        }
        else
        {
            throw Unsupported(creation);
        }
    }

    /// <summary>
    /// The operand is converted before the operator is checked, so an unknown operator throws only
    /// after its operand has been fully converted.
    /// </summary>
    private static PropertyAccessor Convert(this UnaryExpression unary)
    {
        var result = new PropertyAccessor();
        result.Value.Target = ConvertType(unary.Operand);
        switch (unary.Operator)
        {
        case Priority.Negate:
            result.AccessorKind.Value = UnaryOperator.Negate;
            break;
        case Priority.Plus:
            result.AccessorKind.Value = UnaryOperator.Plus;
            break;
        case Priority.Not:
            result.AccessorKind.Value = UnaryOperator.Not;
            break;
        case Priority.Complement:
            result.AccessorKind.Value = UnaryOperator.Complement;
            break;
        case Priority.PreIncrement:
            result.AccessorKind.Value = UnaryOperator.PreIncrement;
            break;
        case Priority.PreDecrement:
            result.AccessorKind.Value = UnaryOperator.PreDecrement;
            break;
        case Priority.PostIncrement:
            result.AccessorKind.Value = UnaryOperator.PostIncrement;
            break;
        case Priority.PostDecrement:
            result.AccessorKind.Value = UnaryOperator.PostDecrement;
            break;
        default:
            throw Unsupported(unary);
        }

        result.SetScope(unary);
        return result;
    }

    /// <summary>
    /// Maps each literal kind to its own node. The suffix flags go alongside the value: for real
    /// literals, whether the literal is a double; for integer literals, whether it is unsigned and
    /// whether it is long. The boolean and null keyword literals also get their own nodes, and any
    /// other literal throws.
    /// </summary>
    private static ReferenceBase Convert(this Literal literal)
    {
        if (literal is CharLiteral character)
        {
            var names = new NameHolder { Names = { Target = character.EscapedText } };
            names.SetScope(literal);
            return names;
        }
        else if (literal is RealLiteral real)
        {
            var realNode = new RealLiteralNode { IsDouble = { Value = !real.IsFloat }, Value = { Value = real.Value } };
            realNode.SetScope(literal);
            return realNode;
        }
        else if (literal is IntegerLiteral integer)
        {
            var integerNode = new ModifierNode { IsReadOnly = { Value = integer.IsUnsigned }, IsStatic = { Value = integer.IsLong }, Timestamp = { Value = integer.Value } };
            integerNode.SetScope(literal);
            return integerNode;
        }
        else if (literal is LiteralValues value)
        {
            if (value == LiteralValues.False)
            {
                var falseNode = new BoolFlagNode { Enabled = { Value = false } };
                falseNode.SetScope(literal);
                return falseNode;
            }
            else if (value == LiteralValues.Null)
            {
                var nullNode = new EmptyNode4();
                nullNode.SetScope(literal);
                return nullNode;
            }
            else if (value == LiteralValues.True)
            {
                var trueNode = new BoolFlagNode { Enabled = { Value = true } };
                trueNode.SetScope(literal);
                return trueNode;
            }
            else
            {
                throw Unsupported(literal);
            }
        }
        else if (literal is StringLiteral text)
        {
            // A verbatim string is cloned before IsVerbatim is cleared, so the source literal is
            // left unchanged while EscapedText yields the regular escaped form.
            if (text.IsVerbatim)
            {
                text = (StringLiteral)text.Clone();
                text.IsVerbatim = false;
            }

            var textNode = new StringLiteralNode { Text = { Target = text.EscapedText } };
            textNode.SetScope(literal);
            return textNode;
        }
        else
        {
            throw Unsupported(literal);
        }
    }

    /// <summary>
    /// Each RenderFlags bit present adds the matching Modifiers bit. For example, Public | Static
    /// gives Public | Static. The Private bit ORs in Modifiers.None and so adds no bit, and a flag
    /// outside the listed twelve is dropped.
    /// </summary>
    private static Modifiers Convert(this RenderFlags flags)
    {
        var modifiers = Modifiers.None;
        if ((flags & RenderFlags.Abstract) != 0)
        {
            modifiers |= Modifiers.Abstract;
        }

        if ((flags & RenderFlags.Internal) != 0)
        {
            modifiers |= Modifiers.Internal;
        }

        if ((flags & RenderFlags.New) != 0)
        {
            modifiers |= Modifiers.New;
        }

        if ((flags & RenderFlags.Override) != 0)
        {
            modifiers |= Modifiers.Override;
        }

        if ((flags & RenderFlags.Private) != 0)
        {
            modifiers |= Modifiers.None;
        }

        if ((flags & RenderFlags.Protected) != 0)
        {
            modifiers |= Modifiers.Protected;
        }

        if ((flags & RenderFlags.Public) != 0)
        {
            modifiers |= Modifiers.Public;
        }

        if ((flags & RenderFlags.Readonly) != 0)
        {
            modifiers |= Modifiers.Readonly;
        }

        if ((flags & RenderFlags.Sealed) != 0)
        {
            modifiers |= Modifiers.Sealed;
        }

        if ((flags & RenderFlags.Static) != 0)
        {
            modifiers |= Modifiers.Static;
        }

        if ((flags & RenderFlags.Virtual) != 0)
        {
            modifiers |= Modifiers.Virtual;
        }

        if ((flags & RenderFlags.Volatile) != 0)
        {
            modifiers |= Modifiers.Volatile;
        }

        return modifiers;
    }

    /// <summary>
    /// A parameter's default value is stored in Modifiers. IsThis takes priority over RefKind.
    /// Otherwise a negative RefKind means Out, a positive one means Ref and zero means Value, so a
    /// RefKind of -1 gives Out.
    /// </summary>
    private static ParameterDeclaration Convert(this ParameterInfo parameter)
    {
        var result = new ParameterDeclaration();
        foreach (var attribute in parameter.Attributes)
        {
            result.Attributes.Add(Convert(attribute));
        }

        result.Modifiers.Target = parameter.Default.Value2?.ConvertType();
        result.Name.Target = parameter.Name.ToString();
        if (parameter.IsThis)
        {
            result.ParameterKind.Value = ParameterMode.This;
        }
        else
        {
            result.ParameterKind.Value = parameter.RefKind < 0 ? ParameterMode.Out : parameter.RefKind > 0 ? ParameterMode.Ref : ParameterMode.Value;
        }

        result.Type.Target = ConvertName(parameter.Type);
        result.SetScope(parameter);
        return result;
    }

    /// <summary>
    /// Each member of the group goes through ConvertMemberDeclaration, in order, and the group's
    /// name is copied as it is.
    /// </summary>
    private static AttributeSection Convert(this MemberGroup group)
    {
        var result = new AttributeSection();
        foreach (var member in group.Members)
        {
            result.Members.Add(ConvertMemberDeclaration(member));
        }

        result.Name.Target = group.Name;
        result.SetScope(group);
        return result;
    }

    /// <summary>
    /// A null block does not throw. It produces an empty node with IsDocumented set, and that node
    /// is scoped only when an origin is supplied. A non-null block has its statements converted
    /// into Children and takes the block's own scope.
    /// </summary>
    private static ExceptionDocumentation Convert(this Block block, ExpressionNode origin = null)
    {
        var result = new ExceptionDocumentation();
        if (block == null)
        {
            result.IsDocumented.Value = true;
            if (origin != null)
            {
                result.SetScope(origin);
            }
        }
        else
        {
            ConvertStatements(block, result.Children);
            result.SetScope(block);
        }

        return result;
    }

    private static IdentifiedNode Convert(this AnnotatedStatement statement)
    {
        // Guid.Parse throws FormatException when the origin's text is not a GUID, so every
        // annotated statement must carry one.
        var result = new IdentifiedNode { Identifier = { Value = System.Guid.Parse(statement.Origin.ToString()) }, Name = { Target = "Native" } };
        result.SetScope(statement);
        return result;
    }

    private static NamedNode Convert(this CommentBlock comment)
    {
        // Only single-line comments are accepted here. Comments that pass through
        // ConvertStatements are split line by line before this check is reached.
        if (comment.Lines.Count != 1)
        {
            throw Unsupported(comment);
        }
        else
        {
            var result = new NamedNode { Name = { Target = comment.Lines.GetLine(0) } };
            result.SetScope(comment);
            return result;
        }
    }

    private static ListNode3 Convert(this DebugBlock block)
    {
        var result = new ListNode3();
        ConvertStatements(block, result.Children);
        result.SetScope(block);
        return result;
    }

    private static PairNode2 Convert(this DoWhileStatement statement)
    {
        var result = new PairNode2 { Statement = { Target = Convert(statement.Body, null) }, Expression = { Target = ConvertType(statement.Condition) } };
        result.SetScope(statement);
        return result;
    }

    private static ReferenceNode2 Convert(this ExpressionStatement statement)
    {
        var result = new ReferenceNode2 { TargetRef = { Target = ConvertType(statement.Expression) } };
        result.SetScope(statement);
        return result;
    }

    private static BranchNode Convert(this ForStatement statement)
    {
        var result = new BranchNode();
        foreach (var increment in statement.Increments)
        {
            result.Candidates.Add(ConvertType(increment));
        }

        result.Condition.Target = ConvertStatement(statement.Statement2);
        result.Then.Target = ConvertType(statement.Condition);
        result.Guard.Target = statement.Variable?.Convert();
        // RawValue is read only after Guard has been set, so that the converted loop variable is
        // available. Its initializer, which Convert(ConstantSymbol) placed in Modifiers, is then
        // moved into Else and cleared on the variable, so the value is not held in two places.
        var variable = result.Guard.RawValue;
        if (variable != null)
        {
            result.Else.Target = variable.Modifiers.Target;
            variable.Modifiers.Target = null;
        }

        result.SetScope(statement);
        return result;
    }

    private static CompositeNode Convert(this ForEachStatement statement)
    {
        var result = new CompositeNode { Body = { Target = ConvertStatement(statement.Statement3) }, Callee = { Target = ConvertType(statement.Expression) } };
        // A foreach without a variable leaves Argument null instead of failing.
        result.Argument.Target = statement.Variable?.Convert();
        result.SetScope(statement);
        return result;
    }

    private static ConditionNode Convert(this IfStatement statement)
    {
        var result = new ConditionNode { Receiver = { Target = ConvertType(statement.Condition) }, Expression = { Target = ConvertStatement(statement.TrueStatement) } };
        // The else branch is optional. When it is missing, Alternative is null.
        result.Alternative.Target = statement.FalseStatement?.ConvertStatement();
        result.SetScope(statement);
        return result;
    }

    private static ReturnNode Convert(this ReturnStatement statement)
    {
        var result = new ReturnNode();
        result.Value.Target = statement.Value3?.ConvertType();
        result.SetScope(statement);
        return result;
    }

    /// <summary>
    /// Only the shared Break and Continue instances are recognised, and each gets its own empty
    /// node type. Any other jump throws.
    /// </summary>
    private static Statement2 Convert(this JumpStatement statement)
    {
        if (statement == JumpStatement.Break)
        {
            var result = new EmptyNode2();
            result.SetScope(statement);
            return result;
        }
        else if (statement == JumpStatement.Continue)
        {
            var result = new EmptyNode3();
            result.SetScope(statement);
            return result;
        }
        else
        {
            throw Unsupported(statement);
        }
    }

    private static SwitchNode Convert(this SwitchStatement statement)
    {
        var result = new SwitchNode();
        result.Selector.Target = ConvertType(statement.Expression);
        var pending = new System.Collections.Generic.List<SwitchCase>();
        // Cases with no statements accumulate until the next case that has statements, and they
        // all become labels of one section. For example, cases A (empty), B (two statements) and C
        // (one statement) give a section with labels A and B and B's statements, followed by a
        // section with label C. Only the last pending case's statements are converted.
        for (var i = 0; i < statement.Cases.Count; i++)
        {
            pending.Add(statement.Cases.ItemAt(i));
            if (pending[pending.Count - 1].Statements.Count > 0)
            {
                var section = new SwitchSection();
                ConvertStatements(pending[pending.Count - 1], section.Statements);
                foreach (var switchCase in pending)
                {
                    var label = new CaseLabel();
                    // A case with no value yields a label whose Value is null.
                    label.Value.Target = switchCase.Value?.ConvertType();
                    section.Labels.Add(label);
                }

                result.Sections.Add(section);
                pending.Clear();
            }
        }

        // A trailing run of empty cases has no section to attach to, so the whole switch is
        // rejected.
        if (pending.Count > 0)
        {
            throw Unsupported(statement);
        }

        result.SetScope(statement);
        return result;
    }

    private static lv Convert(this ThrowStatement statement)
    {
        var result = new lv();
        // A throw without an operand leaves Value empty instead of failing.
        result.Value.Target = statement.Value4?.ConvertType();
        result.SetScope(statement);
        return result;
    }

    private static TryNode Convert(this TryStatement statement)
    {
        var result = new TryNode();
        // Each of the try, catch and finally parts, and the catch variable, is optional and
        // converted only when present, so a try with only a finally leaves the other slots null.
        result.CatchBody.Target = statement.CatchBody?.Convert();
        result.FinallyBody.Target = statement.FinallyBody?.Convert();
        result.TryBody.Target = statement.TryBody?.Convert();
        result.CatchVariable.Target = statement.CatchVariable?.Convert();
        result.SetScope(statement);
        return result;
    }

    private static PairNode3 Convert(this VariableStatement statement)
    {
        // The declaration is converted from the result of StripValue, while the original
        // variable's initializer is converted separately into First.
        var result = new PairNode3 { Second = { Target = Convert(statement.Variable.StripValue()) } };
        result.First.Target = statement.Variable.Value2?.ConvertType();
        result.SetScope(statement);
        return result;
    }

    private static BlockContainer Convert(this WhileStatement statement)
    {
        var result = new BlockContainer { Body = { Target = ConvertStatement(statement.Statement4) }, Statements = { Target = ConvertType(statement.Expression) } };
        result.SetScope(statement);
        return result;
    }

    private static ArrayTypeReference Convert(this ArrayType arrayType)
    {
        LookupResult element = ConvertName(arrayType.ElementType);
        ArrayTypeReference result;
        // The do-while builds one wrapper per rank, with at least one. For Rank 2, the body runs,
        // 2 > 1 continues, the body runs again and 1 > 1 stops, giving two nested
        // ArrayTypeReference nodes. A Rank of 0 still yields one.
        var remaining = arrayType.Rank;
        do
        {
            result = new ArrayTypeReference();
            result.Element.Target = element;
            element = result;
        }
        while (remaining-- > 1);
        result.SetScope(arrayType);
        return result;
    }

    private static TypeReference Convert(this ValueTypeNode valueType)
    {
        var result = new TypeReference();
        if (valueType is GenericTypeReference generic)
        {
            foreach (var argument in generic.TypeArguments)
            {
                result.Elements.Add(ConvertName(argument));
            }
        }

        // The name is stored without its global prefix, and the prefix is reapplied through
        // ToGlobal only when the source name was global.
        result.Reference.Target = (Context)valueType.Name.WithoutGlobal().ToString();
        if (valueType.Name.IsGlobal)
        {
            result.Reference.Target = result.Reference.Target.ToGlobal();
        }

        result.SetScope(valueType);
        return result;
    }

    private static NamespaceNode2 Convert(this TypeParameterConstraint constraint)
    {
        // At most one constraint type is supported, and zero leaves Dictionary unset. If both
        // IsClass and IsStruct are set, Struct is assigned last and wins.
        if (constraint.Constraints.Count > 1)
        {
            throw Unsupported(constraint);
        }

        var result = new NamespaceNode2();
        if (constraint.Constraints.Count == 1)
        {
            result.Dictionary.Target = ConvertName(constraint.Constraints.ItemAt(0));
        }

        if (constraint.IsClass)
        {
            result.Kind.Value = ConstraintKind.Class;
        }

        if (constraint.IsStruct)
        {
            result.Kind.Value = ConstraintKind.Struct;
        }

        result.Label.Target = constraint.Name.ToString();
        result.IsFlagged.Value = constraint.HasConstructor;
        // A negative variance maps to In, a positive one to Out and zero to None.
        result.Entries.Value = constraint.Variance < 0 ? Variance.In : constraint.Variance > 0 ? Variance.Out : Variance.None;
        result.SetScope(constraint);
        return result;
    }

    /// <summary>
    /// Most predefined types map to shared Defaults instances. Object and string instead build a
    /// new TypeReference by name, and any other predefined type throws.
    /// </summary>
    private static LookupResult Convert(this PredefinedType type)
    {
        if (type == PredefinedType.Bool)
        {
            return Defaults.Bool;
        }
        else if (type == PredefinedType.Char)
        {
            return Defaults.Char;
        }
        else if (type == PredefinedType.Double)
        {
            return Defaults.Double;
        }
        else if (type == PredefinedType.Float)
        {
            return Defaults.Float;
        }
        else if (type == PredefinedType.Int)
        {
            return Defaults.Int;
        }
        else if (type == PredefinedType.Long)
        {
            return Defaults.Long;
        }
        else if (type == PredefinedType.Object)
        {
            return new TypeReference((Context)"object");
        }
        else if (type == PredefinedType.SByte)
        {
            return Defaults.SByte;
        }
        else if (type == PredefinedType.Short)
        {
            return Defaults.Short;
        }
        else if (type == PredefinedType.String)
        {
            return new TypeReference((Context)"string");
        }
        else if (type == PredefinedType.Void)
        {
            return Defaults.Void;
        }
        else
        {
            throw Unsupported(type);
        }
    }

    private static ParameterDeclaration Convert(this ConstantSymbol constant)
    {
        var result = new ParameterDeclaration();
        result.Modifiers.Target = constant.Value2?.ConvertType();
        result.Type.Target = ConvertName(constant.Type);
        // The name is omitted only for a synthesized constant whose name equals
        // TryStatement.IgnoreType. Every other constant keeps its name.
        if (constant.State != ResolutionState.Synthesized || !constant.Name.Equals(TryStatement.IgnoreType))
        {
            result.Name.Target = constant.Name.ToString();
        }

        result.SetScope(constant);
        return result;
    }

    private static void Convert(this DocBlockContent content, ItemList<FilterNodeBase> target)
    {
        // Documentation content must consist of exactly one block, which is converted directly
        // into target; zero blocks or several blocks throw.
        if (content.Blocks.Count != 1)
        {
            throw Unsupported(content);
        }
        else
        {
            Convert(content.Blocks.ItemAt(0), target);
        }
    }

    private static FilterNodeBase Convert(this InlineNode2 inline)
    {
        if (inline is WhitespaceNode)
        {
            var empty = new EmptyNode();
            empty.SetScope(inline);
            return empty;
        }
        else if (inline is CodeBlockNode code)
        {
            // Code blocks are flattened to text with indentation trimmed.
            var text = new TextFilterNode { Text = { Target = code.Lines.ToText(false, FormatOptions.TrimIndent) } };
            text.SetScope(inline);
            return text;
        }
        else if (inline is ListNode list)
        {
            var scope = new ScopeNode();
            // Each list item is converted into its own ContextNode, in order, and the list's
            // numbered flag picks the style.
            scope.ContextValue.Value = list.IsNumbered ? ListStyle.Numbered : ListStyle.Bulleted;
            foreach (var item in list.Items)
            {
                var context = new ContextNode();
                Convert(item, context.Scope2);
                scope.Contexts.Add(context);
            }

            scope.SetScope(inline);
            return scope;
        }
        else if (inline is ParamRefNode paramRef)
        {
            var lookup = new NameLookupNode { Lookup = { Target = paramRef.ParamName.ToString() } };
            lookup.SetScope(inline);
            return lookup;
        }
        else if (inline is SeeNode see)
        {
            var filter = new TypeFilterNode { TypeFilter = { Target = Convert(see.Reference) } };
            filter.SetScope(inline);
            return filter;
        }
        else if (inline is TextNode2 textNode)
        {
            var needsEscape = textNode.Text.Contains("*/");
            for (var i = 0; i < "\\#@()[]{},.:; ".Length && !needsEscape; i++)
            {
                if (textNode.Text.IndexOf("\\#@()[]{},.:; "[i]) >= 0)
                {
                    needsEscape = true;
                    break;
                }
            }

            FilterNodeBase node;
            if (needsEscape)
            {
                node = new SingleTextNode { Text = { Target = textNode.Text } };
            }
            else
            {
                node = new TextNode3 { Text = { Target = textNode.Text } };
            }

            // Cref text is wrapped in a monospaced style node, and the scope is set on the outer
            // node that is returned.
            if (textNode.IsCref)
            {
                var styled = new TextStyleNode { Style = { Value = TextStyle.Monospaced } };
                styled.Child.Add(node);
                node = styled;
            }

            node.SetScope(inline);
            return node;
        }
        else
        {
            throw Unsupported(inline);
        }
    }

    private static SingleChildNode Convert(this ParaNode paragraph)
    {
        var result = new SingleChildNode();
        Convert(paragraph, result.Child);
        result.SetScope(paragraph);
        return result;
    }

    private static void Convert(this ParaNode paragraph, ItemList<FilterNodeBase> target)
    {
        // The tokenizer keeps state across the paragraph's nodes. Whenever ApplyFlags returns true
        // for a node's flags, a DefaultNode is inserted just before that node's converted form.
        var tokenizer = new WordTokenizer(null);
        foreach (var node in paragraph.Nodes)
        {
            if (tokenizer.ApplyFlags(node.Flags))
            {
                target.Add(new DefaultNode());
            }

            target.Add(Convert(node));
        }
    }

    private static Context Convert(this MemberRefNode reference)
    {
        // The reference counts as qualified when Index is negative, or when it is positive and a
        // signature is present. Only a qualified reference starts from the qualifier and has the
        // member's last part appended after the type-parameter suffixes.
        var qualified = reference.Index < 0 || (reference.Index > 0 && reference.HasSignature);
        Context result;
        if (qualified)
        {
            result = (Context)reference.Member.Qualifier.ToString();
        }
        else
        {
            result = (Context)reference.Member.ToString();
        }

        // The absolute value of Index sets how many type-parameter suffixes are appended. A count
        // of 1 appends "T", a count of 2 appends "T1" then "T2", and 0 appends nothing. For
        // example, Index -2 gives the qualifier, T1, T2, the last part and then each signature
        // type.
        var count = System.Math.Abs(reference.Index);
        if (count == 1)
        {
            result = result.Append("T");
        }
        else
        {
            for (var i = 0; i < count; i++)
            {
                result = result.Append("T" + (i + 1).ToString());
            }
        }

        if (qualified)
        {
            result = result.Append(reference.Member.LastPart.ToString());
        }

        foreach (var type in reference.Signature)
        {
            result = result.Append(type.ToString());
        }

        return result;
    }

    /// <summary>
    /// A missing contract leaves First null, and the content must hold exactly one block.
    /// </summary>
    private static PairNode Convert(this ValueNode value)
    {
        var result = new PairNode();
        result.First.Target = value.Contract?.ConvertExpression();
        Convert(value.Content, result.Second);
        result.SetScope(value);
        return result;
    }
}
