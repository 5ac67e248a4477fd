using System;
using System.Linq;

/// <summary>
/// Builds parsed Cx statements and expressions by hand (the C# grammar needs a licence key), and a
/// sample class Demo.Box : Demo.Shape whose methods use every statement and expression kind. A
/// literal, true/false, null, this and base cannot be converted without the grammar (LiteralValues
/// and PredefinedType parse names), so they are built as the converted nodes ErrorFactory2 makes.
/// </summary>
internal static class CxStatements
{
    internal static readonly TypeSymbol Int = CxModel.Type("int");

    internal static ArrayType ArrayOf(TypeSymbol element) => new ArrayType(element, 1);

    internal static ParameterInfo Param(TypeSymbol type, string name)
        => new ParameterInfo(new ConstantSymbol(new MethodName(name), type), 1, false, new ArrayList<AttributeSymbol>(1));

    internal static OverloadCandidate Method(RenderFlags modifiers, TypeSymbol returnType, string name, ParameterInfo[] parameters, params Statement[] body)
        => new OverloadCandidate(modifiers, returnType, new MethodName(name), null, new ArrayList<AttributeSymbol>(1),
            new ArrayList<TypeParameterConstraint>(1), ArrayUtil2<ParameterInfo>.Wrap(parameters), CxModel.Body(body));

    // Expressions.
    internal static BinaryExpression Binary(Expression left, Level op, Expression right) => new BinaryExpression(left, op, right);

    internal static ExpressionStatement Assign(Expression left, Expression right) => new ExpressionStatement(Binary(left, Level.Assign, right));

    internal static ExpressionStatement Do(Expression expression) => new ExpressionStatement(expression);

    internal static MemberAccessExpression Member(Expression target, string name) => new MemberAccessExpression(target, CxModel.Ref(name));

    internal static InvocationExpression Invoke(Expression target, params Expression[] args)
        => new InvocationExpression(target, ArrayUtil2<Argument>.Wrap(args.Select(arg => new Argument(arg)).ToArray()));

    internal static UnaryExpression Unary(Priority op, Expression operand) => new UnaryExpression(operand, op);

    internal static CastExpression Cast(TypeSymbol type, Expression operand) => new CastExpression(operand, type);

    internal static ConditionalExpression Conditional(Expression test, Expression whenTrue, Expression whenFalse) => new ConditionalExpression(test, whenTrue, whenFalse);

    internal static IndexExpression Index(Expression target, Expression index) => new IndexExpression(target, index);

    /// <summary>new T(args)</summary>
    internal static ArrayCreation New(TypeSymbol type, params Expression[] args) => new ArrayCreation(type, ArrayUtil2<Expression>.Wrap(args));

    /// <summary>new T[length]</summary>
    internal static ArrayCreation NewArray(TypeSymbol element, Expression length) => new ArrayCreation(ArrayOf(element), length);

    /// <summary>new T[] { items }</summary>
    internal static ArrayCreation NewArrayOf(TypeSymbol element, params Expression[] items) => new ArrayCreation(ArrayOf(element), ArrayUtil2<Expression>.Wrap(items));

    // Statements.
    internal static ConstantSymbol Variable(TypeSymbol type, string name, Expression value = null) => new ConstantSymbol(new MethodName(name), type, value);

    internal static VariableStatement Local(TypeSymbol type, string name, Expression value = null) => new VariableStatement(Variable(type, name, value));

    internal static IfStatement If(Expression condition, Statement then, Statement otherwise = null) => new IfStatement(condition, then, otherwise);

    internal static ForStatement For(ConstantSymbol variable, Expression condition, Expression increment, Statement body)
        => new ForStatement(body, condition, variable, ArrayUtil2<Expression>.Wrap(increment));

    internal static ForEachStatement ForEach(TypeSymbol type, string name, Expression collection, Statement body) => new ForEachStatement(Variable(type, name), collection, body);

    internal static WhileStatement While(Expression condition, Statement body) => new WhileStatement(body, condition);

    internal static DoWhileStatement DoWhile(Block body, Expression condition) => new DoWhileStatement(body, condition);

    /// <summary>A case label; a null value is the default label, no statements falls through to the next case.</summary>
    internal static SwitchCase Case(Expression value, params Statement[] statements) => new SwitchCase(value, ArrayUtil2<Statement>.Wrap(statements));

    internal static SwitchStatement Switch(Expression selector, params SwitchCase[] cases) => new SwitchStatement(selector, ArrayUtil2<SwitchCase>.Wrap(cases));

    internal static ThrowStatement Throw(Expression value) => new ThrowStatement(value);

    internal static TryStatement Try(Block body, TypeSymbol caught, string name, Block handler, Block final)
        => new TryStatement(body, caught == null ? null : Variable(caught, name), handler, final);

    // Converted literals, as ErrorFactory2 wraps each in a ReferenceLeaf.
    internal static ReferenceLeaf Literal(ReferenceBase value) => new ReferenceLeaf { target = { Target = value } };

    internal static ReferenceLeaf Integer(long value) => Literal(new ModifierNode { Timestamp = { Value = value } });

    internal static ReferenceLeaf Real(double value) => Literal(new RealLiteralNode { IsDouble = { Value = true }, Value = { Value = value } });

    /// <summary>A string literal; <paramref name="escaped"/> is its text as written between the quotes.</summary>
    internal static ReferenceLeaf Text(string escaped) => Literal(new StringLiteralNode { Text = { Target = escaped } });

    /// <summary>A char literal; <paramref name="escaped"/> is its text as written between the quotes.</summary>
    internal static ReferenceLeaf Character(string escaped) => Literal(new NameHolder { Names = { Target = escaped } });

    internal static ReferenceLeaf Bool(bool value) => Literal(new BoolFlagNode { Enabled = { Value = value } });

    internal static ReferenceLeaf Null() => Literal(new EmptyNode4());

    internal static TypeArgument Name(string name) => new TypeArgument { Argument = { Target = (Context)name } };

    /// <summary>The converted statement "name = value;".</summary>
    internal static ReferenceNode2 Set(string name, CallableSymbol value)
        => new ReferenceNode2 { TargetRef = { Target = new MaxSizeExpression { Rank = { Target = Name(name) }, Sizes = { Value = AssignOperator.Assign }, Bound = { Target = value } } } };

    /// <summary>
    /// namespace Demo { public class Box : Shape { private int count;
    ///   public int Sum(int[] items, int n) { int total = n; for (int i = n; i &lt; n; i++) { if (items[i] &lt; total) continue; total += items[i]; }
    ///     foreach (int v in items) { total = total + v; } while (total &gt; n) { total = total / n; } do { --total; } while (total &gt; n);
    ///     if (n == total) { return n; } else if (n &lt; total) { return items[n]; } else { total = -total; }
    ///     switch (n) { case One: case Two: total = n; break; default: total = !n; break; } return total; }
    ///   public Box Fill(int n, Box other) { double d; string s; char c; bool f; Box b = new Box(); count = b != other ? (int)d : ~count;
    ///     int[] sized = new int[n]; int[] listed = new int[] { n, count }; base.Run(); }
    ///   public void Guard() { try { throw new Exception(); } catch (Exception e) { count = -count; } finally { ++count; } } } }
    /// (base is converted from the name "base" here; <see cref="Registry"/> makes it the base node.)
    /// </summary>
    internal static CodeUnit Box()
    {
        Expression items = CxModel.Ref("items"), n = CxModel.Ref("n"), i = CxModel.Ref("i"), total = CxModel.Ref("total"), count = CxModel.Ref("count"), b = CxModel.Ref("b");
        var sum = Method(RenderFlags.Public, Int, "Sum", new[] { Param(ArrayOf(Int), "items"), Param(Int, "n") },
            Local(Int, "total", n),
            For(Variable(Int, "i", n), Binary(i, Level.LessThan, n), Unary(Priority.PostIncrement, i),
                CxModel.Body(If(Binary(Index(items, i), Level.LessThan, total), JumpStatement.Continue), Do(Binary(total, Level.AddAssign, Index(items, i))))),
            ForEach(Int, "v", items, CxModel.Body(Assign(total, Binary(total, Level.Add, CxModel.Ref("v"))))),
            While(Binary(total, Level.GreaterThan, n), CxModel.Body(Assign(total, Binary(total, Level.Divide, n)))),
            DoWhile(CxModel.Body(Do(Unary(Priority.PreDecrement, total))), Binary(total, Level.GreaterThan, n)),
            If(Binary(n, Level.Equal, total), CxModel.Body(new ReturnStatement(n)),
                If(Binary(n, Level.LessThan, total), CxModel.Body(new ReturnStatement(Index(items, n))), CxModel.Body(Assign(total, Unary(Priority.Negate, total))))),
            Switch(n, Case(CxModel.Ref("One")), Case(CxModel.Ref("Two"), Assign(total, n), JumpStatement.Break), Case(null, Assign(total, Unary(Priority.Not, n)), JumpStatement.Break)),
            new ReturnStatement(total));
        var fill = Method(RenderFlags.Public, CxModel.Type("Box"), "Fill", new[] { Param(Int, "n"), Param(CxModel.Type("Box"), "other") },
            Local(CxModel.Type("double"), "d"),
            Local(CxModel.Type("string"), "s"),
            Local(CxModel.Type("char"), "c"),
            Local(CxModel.Type("bool"), "f"),
            Local(CxModel.Type("Box"), "b", New(CxModel.Type("Box"))),
            Assign(count, Conditional(Binary(b, Level.NotEqual, CxModel.Ref("other")), Cast(Int, CxModel.Ref("d")), Unary(Priority.Complement, count))),
            Local(ArrayOf(Int), "sized", NewArray(Int, n)),
            Local(ArrayOf(Int), "listed", NewArrayOf(Int, n, count)),
            Do(Invoke(Member(CxModel.Ref("base"), "Run"))));
        var guard = Method(RenderFlags.Public, CxModel.Type("void"), "Guard", new ParameterInfo[0],
            Try(CxModel.Body(Throw(New(CxModel.Type("Exception")))), CxModel.Type("Exception"), "e", CxModel.Body(Assign(count, Unary(Priority.Negate, count))),
                CxModel.Body(Do(Unary(Priority.PreIncrement, count)))));
        return CxModel.Class("Demo", RenderFlags.Public, 0, "Box", new[] { "Demo.Shape" },
            new StructField(RenderFlags.Private, Variable(Int, "count"), null, new ArrayList<AttributeSymbol>(1)), sum, fill, guard);
    }

    /// <summary>namespace Demo { public class Shape { public virtual void Run() { } } }</summary>
    internal static CodeUnit Shape()
        => CxModel.Class("Demo", RenderFlags.Public, 0, "Shape", null, Method(RenderFlags.Public | RenderFlags.Virtual, CxModel.Type("void"), "Run", new ParameterInfo[0]));

    /// <summary>The converted body of method <paramref name="name"/> of the converted type <paramref name="type"/>.</summary>
    internal static ItemList<Statement2> BodyOf(CoreTypeRegistry registry, string type, string name)
    {
        foreach (Symbol member in ((TypeSymbol2)registry.Resolve((Context)type, true)).AttributeLists[0].Members)
            if (member is ClassSymbol3 method && method.Name.Target == name)
                return ((ExceptionDocumentation)method.Attributes2.Target).Children;
        return null;
    }

    /// <summary>
    /// System.Exception, System.OutOfMemoryException, System.string, Demo.Shape and Demo.Box converted, with the keyword types
    /// built in, each type's member section named "Members".
    /// Box.Fill then ends with the converted "base.Run(); count = 7; count = (count + 1) * 2; d = 1.5;
    /// s = "a\n"; c = 'x'; f = true; f = !false; b = null; return this;".
    /// </summary>
    internal static CoreTypeRegistry Registry()
    {
        CoreTypeRegistry registry = CxModel.Registry(CxModel.Class("System", "Exception"), CxModel.Class("System", "OutOfMemoryException"), CxModel.Class("System", "string"), Shape(), Box());
        CxModel.UseKeywordTypes(registry);
        foreach (string type in new[] { "Demo.Shape", "Demo.Box" })
            ((TypeSymbol2)registry.Resolve((Context)type, true)).AttributeLists[0].Name.Target = "Members";
        ItemList<Statement2> fill = BodyOf(registry, "Demo.Box", "Fill");
        var run = (MemberGroup2)((ReferenceNode2)fill[fill.Count - 1]).TargetRef.Target;
        ((NamedReference)run.Scope5.Target.Items.Target).Qualifier.Target = new LazyEvaluatedExpression();
        var sum = new BinaryExpression2 { Left = { Target = Name("count") }, Operator = { Value = BinaryOperator.Add }, Right = { Target = Integer(1) } };
        fill.Add(Set("count", Integer(7)));
        fill.Add(Set("count", new BinaryExpression2 { Left = { Target = new Forwarder { Target = { Target = sum } } }, Operator = { Value = BinaryOperator.Multiply }, Right = { Target = Integer(2) } }));
        fill.Add(Set("d", Real(1.5)));
        fill.Add(Set("s", Text("a\\n")));
        fill.Add(Set("c", Character("x")));
        fill.Add(Set("f", Bool(true)));
        fill.Add(Set("f", new PropertyAccessor { Value = { Target = Bool(false) }, AccessorKind = { Value = UnaryOperator.Not } }));
        fill.Add(Set("b", Null()));
        fill.Add(new ReturnNode { Value = { Target = new ThisExpression() } });
        return registry;
    }
}
