/*
 * Models a `new` expression that either calls a class constructor or creates an array, built with
 * an initializer or argument list or with an array type and a single length expression. Both
 * constructors pass their type and child expressions through SymbolFinder together with the new
 * instance. ResolveSelf binds `node` to an array implementation or to the best-matching
 * constructor. Emit writes C#-style text, choosing between the bracketed-length form and the
 * initializer or argument form by whether an argument list exists. Clone rebuilds through
 * whichever constructor matches the stored shape.
 */
using System;

internal sealed class ArrayCreation : Expression, IKeyedSource, Describable, IConverter<TypeSymbol, TypeUsageFlags>, IExpressionFlags, IConverter<Expression, RuleFlags>
{
    /// <summary>
    /// The length constructor never assigns this field, so it stays null there; Emit relies on that
    /// null to choose the bracketed-length form.
    /// </summary>
    private readonly IIndexedList<Expression> arguments;
    private readonly Expression length;
    [ExpressionAttribute]
    private SymbolNode node;
    private readonly TypeSymbol type;
    TypeSymbol IKeyedSource.Key => type;

    [Indexed]
    public IReadOnlyList<Expression> Arguments
    {
        get { return arguments; }
    }

    [Indexed]
    public bool IsArrayType
    {
        get { return type is ArrayType; }
    }

    [Indexed]
    public bool IsNotArrayType
    {
        get { return !IsArrayType; }
    }

    [Indexed]
    public Expression Length
    {
        get { return length; }
    }
    public override int Precedence
    {
        get { return 14; }
    }
    public override SymbolNode Node
    {
        get { return node; }
    }

    public TypeSymbol Type
    {
        get { return type; }
    }

    public ArrayCreation(TypeSymbol createdType, ISequence<Expression> argumentList = null)
    {
        type = SymbolFinder<TypeSymbol>.SubstituteIn(createdType, this);
        arguments = SymbolFinder<Expression>.SubstituteAll(argumentList, this);
    }

    public ArrayCreation(ArrayType arrayType, Expression lengthExpression)
    {
        type = SymbolFinder<TypeSymbol>.SubstituteIn(arrayType, this);
        length = SymbolFinder<Expression>.SubstituteIn(lengthExpression, this);
    }

    public override void Accept(IVisitor visitor, object state = null)
    {
        visitor.Visit(this, state);
    }

    public override SymbolNode Clone()
    {
        // A null length means the first constructor built this instance, so the copy goes through
        // it again; otherwise the type is cast back to ArrayType, which the length constructor
        // required.
        if (length == null)
            return new ArrayCreation(type, arguments);
        else
            return new ArrayCreation((ArrayType)type, length);
    }

    public RuleFlags GetFlags(Expression expression)
    {
        // Membership in the argument list is tested before equality with the length; any other
        // expression yields 0.
        if (arguments != null && arguments.Contains(expression))
            return RuleFlags.ArrayArgument;
        if (expression == length)
            return RuleFlags.ArrayLength;
        return 0;
    }

    public TypeUsageFlags GetFlags(TypeSymbol symbol)
    {
        if (symbol == type)
            return TypeUsageFlags.CreatedType;
        return 0;
    }
    public override void ApplyRules(ErrorCollector collector)
    {
        base.ApplyRules(collector);
        // The argument list is reported item by item only when present, while Length and Type are
        // written every time, so Length can be written as null.
        if (arguments != null)
        {
            collector.WriteProperty("Arguments", null);
            for (int index = 0; index < arguments.Length; index++)
                collector.WriteItem(index, arguments.GetAt(index));
            collector.EndList();
        }
        collector.WriteProperty("Length", length);
        collector.WriteProperty("Type", type);
    }
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write("new", false).WriteSpace(true);
        // With no argument list this is the length form: the element type, then the length in
        // brackets, then one extra "[]" per remaining rank; for rank 3, dimensions 0 and 1 append
        // two.
        if (Arguments == null)
        {
            var arrayType = (ArrayType)type;
            arrayType.ElementType.Emit(writer, settings);
            writer.OpenBracket();
            length.Emit(writer, settings);
            writer.CloseGroup();
            for (int dimension = 0; dimension < arrayType.Rank - 1; dimension++)
                writer.Write("[]", false);
            return;
        }
        type.Emit(writer, settings);
        // Array initializers are written as "{ a, b }" with inner spaces; any other type gets a
        // parenthesised constructor argument list.
        var isArray = type is ArrayType;
        if (isArray)
            writer.WriteSpace(true).OpenBrace().WriteSpace(true);
        else
            writer.OpenParenthesis();
        for (int index = 0; index < arguments.Length; index++)
        {
            if (index > 0)
                writer.WriteComma(true).WriteSpace(true);
            arguments.GetAt(index).Emit(writer, settings);
        }
        if (isArray)
            writer.WriteSpace(true);
        writer.CloseGroup();
    }
    protected override TypeSymbol ComputeResultType()
    {
        return type;
    }

    protected override bool ResolveSelf()
    {
        // Child results are combined with &= so every child is still resolved; a missing
        // implementation or constructor returns false regardless of `valid`.
        var valid = ChildrenCheck<Expression>.AllResolved(arguments);
        valid &= ExpressionHelper.ResolveAll(type, length, null);
        if (IsArrayType)
        {
            node = ResultType.FindImplementation(this) as SymbolModifier;
            if (node == null)
                return false;
            return valid;
        }
        var classSymbol = type.FindImplementation(this) as ClassSymbol;
        if (classSymbol == null)
            return false;
        // An empty argument list binds the default constructor without overload selection;
        // otherwise a negative index from SelectBestMethod means no constructor matched.
        if (arguments.Length == 0)
        {
            node = classSymbol.DefaultConstructor;
            return valid;
        }
        var index = SymbolLookup.SelectBestMethod(classSymbol.Constructors, arguments);
        if (index >= 0)
        {
            node = classSymbol.Constructors.GetAt(index);
            return valid;
        }
        return false;
    }
}
