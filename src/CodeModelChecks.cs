/*
 * Defines small code-model node classes and a set of singleton checkers that walk a
 * CoreTypeRegistry and report diagnostics. Each node keeps its parts in reference slots that it
 * owns, and exposes them by position through ChildCount and GetChild. Concrete nodes call
 * base.Accept before their own visitor overload, so a visitor gets the base-kind call first and
 * then the concrete-kind call. Most checkers have an Analyze method that creates a private
 * visitor, gives it the DiagnosticCollector, and calls ObjectTreeUtil.Traverse once per node kind
 * in a fixed order. Visitor state such as NativeRegionCheck's GUID table is shared across those
 * passes. IncludeDependencyCheck instead builds a type dependency graph and reports the include
 * cycles that are left in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds a condition, an ArithmeticOperator separator and an alternative as three child slots. Both
/// expression slots are nullable, so either part may be absent.
/// </summary>
internal sealed class ConditionalExpression2 : Expression2 {
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Condition;
    public readonly ReferenceNode.EnumReference<ArithmeticOperator> Separator;
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Alternative;
    /// <summary>
    /// ChildCount must agree with the indices GetChild answers. Here those are 0 to 2, and any
    /// other index gives null.
    /// </summary>
    public override int ChildCount {
        get {
            return 3;
        }
    }
    /// <summary>
    /// Every slot is created with this node as its owner. The value constructor chains here first,
    /// so the slots exist before it assigns their targets.
    /// </summary>
    public ConditionalExpression2() {
        Condition = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
        Separator = new ReferenceNode.EnumReference<ArithmeticOperator>(this);
        Alternative = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
    }
    /// <summary>
    /// Without ": this()" the readonly slot fields would still be null, and the assignments below
    /// would throw NullReferenceException.
    /// </summary>
    public ConditionalExpression2(Expression2 condition, ArithmeticOperator separator, Expression2 alternative) : this() {
        Condition.Target = condition;
        Separator.StoredValue = separator;
        Alternative.Target = alternative;
    }
    /// <summary>
    /// base.Accept runs Expression2's dispatch, which is visitor.Visit(Expression2). Then the
    /// ConditionalExpression2 overload runs, so one Accept makes two visitor calls.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    /// <summary>
    /// Positions follow declaration order. For example, GetChild(1) returns Separator, and
    /// GetChild(3) or GetChild(-1) returns null.
    /// </summary>
    public override Child GetChild(int index) {
        Child child;
        switch (index) {
        case 0:
            child = Condition;
            break;
        case 1:
            child = Separator;
            break;
        case 2:
            child = Alternative;
            break;
        default:
            child = null;
            break;
        }
        return child;
    }
}
/// <summary>
/// A Statement3 node with an expression operand and a BinaryOperator. Its child order puts Operand
/// at index 0 and Operator at index 1.
/// </summary>
internal sealed class BinaryExpression3 : Statement3 {
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Operand;
    public readonly ReferenceNode.EnumReference<BinaryOperator> Operator;
    public override int ChildCount {
        get {
            return 2;
        }
    }
    public BinaryExpression3() {
        Operand = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
        Operator = new ReferenceNode.EnumReference<BinaryOperator>(this);
    }
    /// <summary>
    /// The arguments come operator first, which is the reverse of the child index order in
    /// GetChild. Keep them straight when building nodes by position.
    /// </summary>
    public BinaryExpression3(BinaryOperator op, Expression2 operand) : this() {
        Operator.StoredValue = op;
        Operand.Target = operand;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child child;
        switch (index) {
        case 0:
            child = Operand;
            break;
        case 1:
            child = Operator;
            break;
        default:
            child = null;
            break;
        }
        return child;
    }
}
/// <summary>
/// Stores only an operand slot and no operator value. Its single child is at index 0.
/// </summary>
internal sealed class UnaryExpression3 : Expression2 {
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Operand;
    public override int ChildCount {
        get {
            return 1;
        }
    }
    public UnaryExpression3() {
        Operand = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
    }
    public UnaryExpression3(Expression2 operand) : this() {
        Operand.Target = operand;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    /// <summary>
    /// The local has the slot's own type and is returned as Child. Every index other than 0 gives
    /// null.
    /// </summary>
    public override Child GetChild(int index) {
        ReferenceNode.SingleReference<Expression2>.NullableSingleReference child;
        if (index == 0) {
            child = Operand;
        } else {
            child = null;
        }
        return child;
    }
}
internal abstract partial class Statement3 : DeferredMember {
    /// <summary>
    /// Root of statement dispatch: it makes the single Visit(Statement3) call. Derived statements
    /// reach it through base.Accept before calling their own overload.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        visitor.Visit(this, state);
    }
    /// <summary>
    /// All Statement3 nodes share one fixed hash code. That fits IsEqualTo, which does not look at
    /// any child slot. The member is sealed, so a subclass cannot make its hash depend on slot
    /// values and break that agreement.
    /// </summary>
    public sealed override int GetHashCode() {
        return 6397868;
    }
    /// <summary>
    /// Equality depends only on IsSameKindAs, and no slot contents are involved. Because it is
    /// sealed, derived statements all keep this rule.
    /// </summary>
    protected sealed override bool IsEqualTo(ContextBase other) {
        return this.IsSameKindAs(other);
    }
}
internal abstract partial class Expression2 : DeferredMember {
    /// <summary>
    /// Root of expression dispatch: it makes the single Visit(Expression2) call that every concrete
    /// expression triggers through base.Accept.
    /// </summary>
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        visitor.Visit(this, state);
    }
    /// <summary>
    /// Expression2 nodes share one fixed hash code that does not depend on any child slot. This
    /// keeps it consistent with the kind-only equality below.
    /// </summary>
    public sealed override int GetHashCode() {
        return 455681405;
    }
    /// <summary>
    /// Sealed, so no derived expression can add slot values to equality. Two expressions compare
    /// equal exactly when IsSameKindAs says so.
    /// </summary>
    protected sealed override bool IsEqualTo(ContextBase other) {
        return this.IsSameKindAs(other);
    }
}
/// <summary>
/// Declares no slots and keeps the inherited ChildCount and GetChild. Accept gives the visitor the
/// Statement3 call, then the NoopStatement call.
/// </summary>
internal sealed class NoopStatement : Statement3 {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
/// <summary>
/// Derives straight from DeferredMember, and its Accept does not call base. A visitor therefore
/// gets only the single NamedString call.
/// </summary>
internal sealed class NamedString : DeferredMember {
    public readonly ReferenceNode.ClassReference<string>.SetClassReference Value;
    public override int ChildCount {
        get {
            return 1;
        }
    }
    /// <summary>
    /// The settable slot is created with this node as owner before the string is stored in it.
    /// </summary>
    public NamedString(string value) {
        Value = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
        Value.Target = value;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        visitor.Visit(this, state);
    }
    /// <summary>
    /// Only index 0 maps to the Value slot; any other index gives null.
    /// </summary>
    public override Child GetChild(int index) {
        ReferenceNode.ClassReference<string>.SetClassReference child;
        if (index == 0) {
            child = Value;
        } else {
            child = null;
        }
        return child;
    }
}
internal sealed partial class ChildSequence : Expression2 {
    /// <summary>
    /// A required multi-reference from a Context to DeferredMember items. The items are chosen
    /// through the SelectItems selector that is handed to the slot on construction.
    /// </summary>
    public readonly ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference Items;
    public override int ChildCount {
        get {
            return 1;
        }
    }
    /// <summary>
    /// The selector delegate is bound to this instance, so each ChildSequence selects items with
    /// its own SelectItems.
    /// </summary>
    public ChildSequence() {
        Items = new ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference(this, new ReferenceSelector<Context, DeferredMember>(SelectItems));
    }
    /// <summary>
    /// Setting Target to the Context is what the required multi-reference then reads its items
    /// from.
    /// </summary>
    public ChildSequence(Context items) : this() {
        Items.Target = items;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        ReferenceNode.MultiReference<Context, DeferredMember>.MultiReferenceBase.RequiredMultiReference child;
        if (index == 0) {
            child = Items;
        } else {
            child = null;
        }
        return child;
    }
}
/// <summary>
/// Wraps an int in an equatable value slot. Any int, including zero and negatives, is stored as
/// given.
/// </summary>
internal sealed class IntegerExpression : Expression2 {
    public readonly ReferenceNode.EquatableValueReference<int> Value;
    public override int ChildCount {
        get {
            return 1;
        }
    }
    public IntegerExpression() {
        Value = new ReferenceNode.EquatableValueReference<int>(this);
    }
    public IntegerExpression(int value) : this() {
        Value.StoredValue = value;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        ReferenceNode.EquatableValueReference<int> child;
        if (index == 0) {
            child = Value;
        } else {
            child = null;
        }
        return child;
    }
}
/// <summary>
/// A Statement3 holding two nullable expression slots: First at index 0 and Second at index 1.
/// </summary>
internal sealed class Sequence : Statement3 {
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference First;
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Second;
    public override int ChildCount {
        get {
            return 2;
        }
    }
    public Sequence() {
        First = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
        Second = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
    }
    public Sequence(Expression2 first, Expression2 second) : this() {
        First.Target = first;
        Second.Target = second;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        ReferenceNode.SingleReference<Expression2>.NullableSingleReference child;
        switch (index) {
        case 0:
            child = First;
            break;
        case 1:
            child = Second;
            break;
        default:
            child = null;
            break;
        }
        return child;
    }
}
/// <summary>
/// Pairs an expression with a Context naming its type. The constructor takes expression first and
/// type second, but GetChild puts TypeRef at 0 and Expression at 1.
/// </summary>
internal sealed class TypedExpression : Expression2 {
    public readonly ReferenceNode.ClassReference<Context>.SetClassReference TypeRef;
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Expression;
    public override int ChildCount {
        get {
            return 2;
        }
    }
    /// <summary>
    /// The order in which the slots are created does not match the GetChild order. Positions come
    /// only from GetChild.
    /// </summary>
    public TypedExpression() {
        Expression = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
        TypeRef = new ReferenceNode.ClassReference<Context>.SetClassReference(this, null);
    }
    public TypedExpression(Expression2 expression, Context type) : this() {
        Expression.Target = expression;
        TypeRef.Target = type;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child child;
        switch (index) {
        case 0:
            child = TypeRef;
            break;
        case 1:
            child = Expression;
            break;
        default:
            child = null;
            break;
        }
        return child;
    }
}
/// <summary>
/// A statement with no slots. Accept calls the Statement3 overload and then the BreakStatement
/// overload.
/// </summary>
internal sealed class BreakStatement : Statement3 {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
/// <summary>
/// A statement with no slots. Visitors get the Statement3 call first, then the ContinueStatement
/// call.
/// </summary>
internal sealed class ContinueStatement : Statement3 {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
/// <summary>
/// A statement with no slots and no returned value stored on it. It dispatches as Statement3 first,
/// then as ReturnStatement2.
/// </summary>
internal sealed class ReturnStatement2 : Statement3 {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
/// <summary>
/// A statement with no slots and no thrown expression stored on it. It dispatches as Statement3
/// first, then as ThrowStatement2.
/// </summary>
internal sealed class ThrowStatement2 : Statement3 {
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
}
/// <summary>
/// Holds an IndexKind and a target expression. GetChild puts Index at 0 and Target at 1, while the
/// constructor takes target first.
/// </summary>
internal sealed class IndexedExpression : Expression2 {
    public readonly ReferenceNode.EnumReference<IndexKind> Index;
    public readonly ReferenceNode.SingleReference<Expression2>.NullableSingleReference Target;
    public override int ChildCount {
        get {
            return 2;
        }
    }
    public IndexedExpression() {
        Target = new ReferenceNode.SingleReference<Expression2>.NullableSingleReference(this);
        Index = new ReferenceNode.EnumReference<IndexKind>(this);
    }
    public IndexedExpression(Expression2 target, IndexKind index) : this() {
        Target.Target = target;
        Index.StoredValue = index;
    }
    public override void Accept(ICodeModelVisitor visitor, object state = null) {
        base.Accept(visitor, state);
        visitor.Visit(this, state);
    }
    public override Child GetChild(int index) {
        Child child;
        switch (index) {
        case 0:
            child = Index;
            break;
        case 1:
            child = Target;
            break;
        default:
            child = null;
            break;
        }
        return child;
    }
}
internal static partial class AssertionUtil {
    /// <summary>
    /// A null method gives false. Otherwise the name must begin with "Assert" under the default
    /// culture-sensitive, case-sensitive StartsWith. For example, "AssertRange" and "Asserted"
    /// match, and "assertRange" does not.
    /// </summary>
    public static bool IsAssertMethod(ClassSymbol3 method) {
        return method != null && method.Name.Target.StartsWith("Assert");
    }
    /// <summary>
    /// Recognizes a call statement only through this chain: the statement is a ReferenceNode2, its
    /// target is a MemberGroup2, and that group's Scope5 resolves to an assert-named ClassSymbol3.
    /// Any break in the chain gives false.
    /// </summary>
    public static bool IsAssertCall(Statement2 statement) {
        if (!(statement is ReferenceNode2)) {
            return false;
        }
        CallableSymbol callable = ((ReferenceNode2)statement).TargetRef.Target;
        if (!(callable is MemberGroup2)) {
            return false;
        }
        // The "as" cast turns any resolved symbol that is not a ClassSymbol3 into null, and
        // IsAssertMethod rejects null.
        return IsAssertMethod(((MemberGroup2)callable).Scope5.Resolved as ClassSymbol3);
    }
}
internal sealed partial class NonPublicConstructorCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Runs two passes with VisitType: one over DeclarationBase nodes and one over Symbol nodes,
    /// each using its own overload. Both passes report into the same collector.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        NonPublicConstructorVisitor visitor = new NonPublicConstructorVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<DeclarationBase>(registry, false, new Action<DeclarationBase>(visitor.VisitType));
        ObjectTreeUtil.Traverse<Symbol>(registry, false, new Action<Symbol>(visitor.VisitType));
    }
    /// <summary>
    /// The private constructor means the static Instance is the only checker object.
    /// </summary>
    private NonPublicConstructorCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new NonPublicConstructorCheck();
    /// <summary>
    /// Used as the Where predicate below. A constructor is flagged when
    /// ArgumentExtensions.IsPlainArgument returns false for it.
    /// </summary>
    private static bool IsNonPublicConstructor(ConstructorInitializer constructor) {
        return !ArgumentExtensions.IsPlainArgument(constructor);
    }
    private sealed partial class NonPublicConstructorVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// Public and partial types return at once. Only ClassSymbol2 and StructDeclaration types
        /// are examined, and each flagged constructor gets its own warning, so one type can produce
        /// several.
        /// </summary>
        internal void VisitType(DeclarationBase type) {
            if (type.IsPublic || type.IsPartial) {
                return;
            }
            if (type is ClassSymbol2 || type is StructDeclaration) {
                foreach (ConstructorInitializer constructor in type.Methods.OfType<ConstructorInitializer>().Where(IsNonPublicConstructor)) {
                    Reporter.Report(constructor, true, DiagnosticSeverity.Warning, "Constructor of a non-public type must be private or internal!");
                }
            }
        }
    }
}
internal sealed partial class AssertionAttributeCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Runs three passes in this order: attribute usage on ClassSymbol3 methods, attribute usage on
    /// Statement2 nodes, then assertion bodies. Each pass reports into the shared collector on its
    /// own.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        AssertionAttributeVisitor visitor = new AssertionAttributeVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<ClassSymbol3>(registry, false, new Action<ClassSymbol3>(visitor.CheckAttributeUsage));
        ObjectTreeUtil.Traverse<Statement2>(registry, false, new Action<Statement2>(visitor.CheckAttributeUsage));
        ObjectTreeUtil.Traverse<ClassSymbol3>(registry, false, new Action<ClassSymbol3>(visitor.CheckAssertionBody));
    }
    private AssertionAttributeCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new AssertionAttributeCheck();
    private sealed partial class AssertionAttributeVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// Contained methods are skipped. Two cases are reported at Info level, both based on the
        /// WellKnownNames.SerializableName annotation. A method without an "Assert" prefix that
        /// carries the annotation is flagged as misuse. A method with the prefix that lacks it is
        /// flagged as missing it. For example, "AssertNotEmpty" without the annotation gets the
        /// second message.
        /// </summary>
        internal void CheckAttributeUsage(ClassSymbol3 method) {
            if (method.IsContained) {
                return;
            }
            if (!AssertionUtil.IsAssertMethod(method)) {
                if (AnnotationExtensions.HasAnnotation(method, WellKnownNames.SerializableName)) {
                    Reporter.Report(method, true, DiagnosticSeverity.Info, "[Assertion] attribute used on non-assertion method!");
                    return;
                }
            } else if (!AnnotationExtensions.HasAnnotation(method, WellKnownNames.SerializableName)) {
                Reporter.Report(method, true, DiagnosticSeverity.Info, "Assertion method must have [Assertion] attribute!");
            }
        }
        /// <summary>
        /// Only non-contained assert-named methods are checked. A non-void Scope4 target gets an
        /// error. After that, unless Attributes2 is default, every child statement is examined, so
        /// a bad return type and bad statements can all be reported for one method.
        /// </summary>
        internal void CheckAssertionBody(ClassSymbol3 method) {
            if (method.IsContained) {
                return;
            }
            if (!AssertionUtil.IsAssertMethod(method) || method.IsContained) {
                return;
            }
            // The error is reported without returning, so the statement check below still runs for
            // this method.
            if (!method.Scope4.Target.IsPrimitive(PrimitiveKind.Void)) {
                Reporter.Report(method, true, DiagnosticSeverity.Error, "Invalid return type for assertion method!");
            }
            // A default Attributes2 slot leaves no statements to inspect, so the method ends after
            // the return-type check.
            if (method.Attributes2.IsDefault) {
                return;
            }
            foreach (Statement2 statement in method.Attributes2.Target.Children) {
                // PairNode3 statements are always accepted. Every other statement must pass
                // AssertionUtil.IsValidAssertionStatement, and each one that fails gets its own
                // error.
                if (!(statement is PairNode3) && !AssertionUtil.IsValidAssertionStatement(statement)) {
                    Reporter.Report(statement, true, DiagnosticSeverity.Error, "Invalid assertion throw statement!");
                }
            }
        }
    }
}
internal sealed partial class DelegateUsageCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// A single pass hands every MaxSizeExpression node to CheckDelegateUsage, with findings going
    /// to the shared collector.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        DelegateUsageVisitor visitor = new DelegateUsageVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<MaxSizeExpression>(registry, false, new Action<MaxSizeExpression>(visitor.CheckDelegateUsage));
    }
    private DelegateUsageCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new DelegateUsageCheck();
    private sealed partial class DelegateUsageVisitor {
        public DiagnosticCollector Reporter;
    }
}
internal sealed class StaticTemplateCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Runs three passes in order: class types, then struct types, then type parameter constraints
    /// on every DeclarationBase. Each pass reports on its own.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        StaticTemplateVisitor visitor = new StaticTemplateVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<ClassSymbol2>(registry, false, new Action<ClassSymbol2>(visitor.CheckInterfaceImplementation));
        ObjectTreeUtil.Traverse<StructDeclaration>(registry, false, new Action<StructDeclaration>(visitor.CheckStructImplementation));
        ObjectTreeUtil.Traverse<DeclarationBase>(registry, false, new Action<DeclarationBase>(visitor.CheckBaseType));
    }
    private StaticTemplateCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new StaticTemplateCheck();
    /// <summary>
    /// A type counts as a template here exactly when it carries the WellKnownNames.ExtensionName
    /// annotation.
    /// </summary>
    private static bool IsStaticTemplate(TypeSymbol2 type) {
        return AnnotationExtensions.HasAnnotation(type, WellKnownNames.ExtensionName);
    }
    /// <summary>
    /// Accepts an interface reference whose definition's primary full name equals EquatableName or
    /// ComparableName, even without the annotation. Any other definition must carry the
    /// ExtensionName annotation.
    /// </summary>
    private static bool IsStaticTemplateParameter(TypeReference reference) {
        DeclarationBase declaration = reference.Definition;
        Context name = declaration.Primary.FullName;
        if (name == WellKnownNames.EquatableName || name == WellKnownNames.ComparableName) {
            return true;
        }
        return AnnotationExtensions.HasAnnotation(declaration, WellKnownNames.ExtensionName);
    }
    private sealed class StaticTemplateVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// For a non-partial class, one error is reported if any entry in Properties is a template,
        /// however many there are.
        /// </summary>
        internal void CheckInterfaceImplementation(ClassSymbol2 type) {
            if (type.IsPartial) {
                return;
            }
            if (type.Properties.Any<TypeSymbol2>(IsStaticTemplate)) {
                Reporter.Report(type, true, DiagnosticSeverity.Error, "[StaticTemplate] interfaces may only implemented by struct types!");
            }
        }
        /// <summary>
        /// All is true for an empty sequence, so a struct that implements no interfaces passes. One
        /// failing interface is enough for a single error on the struct.
        /// </summary>
        internal void CheckStructImplementation(StructDeclaration type) {
            if (type.IsPartial) {
                return;
            }
            if (!type.Interfaces.All<TypeReference>(IsStaticTemplateParameter)) {
                Reporter.Report(type, true, DiagnosticSeverity.Error, "Struct types may only implement [StaticTemplate] interfaces!");
            }
        }
        /// <summary>
        /// Looks at each child node that has a non-default Dictionary constraint. A Struct-kind
        /// parameter needs a template or built-in base. Any other kind must not use a template,
        /// although built-in names are allowed there. Every offending parameter reports against the
        /// owning type, so one type can get several errors.
        /// </summary>
        internal void CheckBaseType(DeclarationBase type) {
            if (type.IsPartial) {
                return;
            }
            foreach (NamespaceNode2 parameter in type.ChildNodes) {
                if (!parameter.Dictionary.IsDefault) {
                    DeclarationBase baseType = parameter.Dictionary.Declaration;
                    Context name = baseType.Primary.FullName;
                    // These are the same two built-in names that IsStaticTemplateParameter
                    // accepts. Both places must change together to keep struct rules consistent.
                    bool isBuiltIn = name == WellKnownNames.EquatableName || name == WellKnownNames.ComparableName;
                    bool isTemplate = AnnotationExtensions.HasAnnotation(baseType, WellKnownNames.ExtensionName);
                    if (parameter.Kind.StoredValue == ConstraintKind.Struct) {
                        if (!isTemplate && !isBuiltIn) {
                            Reporter.Report(type, true, DiagnosticSeverity.Error, "Base type of struct type parameter must be a [StaticTemplate] interface!");
                        }
                    } else if (isTemplate) {
                        Reporter.Report(type, true, DiagnosticSeverity.Error, "Base type of non-struct type parameter must not be a [StaticTemplate] interface!");
                    }
                }
            }
        }
    }
}
internal sealed partial class UnknownTypeCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// One pass sends every TypeReference to CheckTypeNode, with reports going to the shared
    /// collector.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        UnknownTypeVisitor visitor = new UnknownTypeVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<TypeReference>(registry, false, new Action<TypeReference>(visitor.CheckTypeNode));
    }
    private UnknownTypeCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new UnknownTypeCheck();
    private sealed partial class UnknownTypeVisitor {
        public DiagnosticCollector Reporter;
    }
}
internal sealed partial class AttributeTargetCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// One pass sends every BinaryExpression2 to CheckAttributeTarget, with reports going to the
    /// shared collector.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        AttributeTargetVisitor visitor = new AttributeTargetVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<BinaryExpression2>(registry, false, new Action<BinaryExpression2>(visitor.CheckAttributeTarget));
    }
    private AttributeTargetCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new AttributeTargetCheck();
    private sealed partial class AttributeTargetVisitor {
        public DiagnosticCollector Reporter;
    }
}
internal sealed class RuntimeGenericTestCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Type tests on WrappedExpression nodes and casts on ForwardingSymbol nodes are judged by the
    /// same IsAllowedInRuntimeTest rule and report the same error text.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        RuntimeGenericTestVisitor visitor = new RuntimeGenericTestVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<WrappedExpression>(registry, false, new Action<WrappedExpression>(visitor.CheckTypeTest));
        ObjectTreeUtil.Traverse<ForwardingSymbol>(registry, false, new Action<ForwardingSymbol>(visitor.CheckTypeCast));
    }
    private RuntimeGenericTestCheck() {
    }
    /// <summary>
    /// A lookup that is not a TypeReference, including null from the "as" cast, is allowed. So is a
    /// reference with default Elements. Otherwise each element's GenericParameter must equal, by
    /// !=, the definition's child at the same index. For example, a two-parameter generic
    /// referenced with its own two parameters in order passes, while replacing the second with any
    /// other type fails.
    /// </summary>
    private static bool IsAllowedInRuntimeTest(LookupResult lookup) {
        TypeReference reference = lookup as TypeReference;
        if (reference != null) {
            if (reference.Elements.IsDefault) {
                return true;
            }
            DeclarationBase definition = reference.Definition;
            // A missing definition, or a count mismatch such as two elements against three child
            // nodes, fails before the index loop. This also keeps the loop's ChildNodes[i] within
            // range.
            if (definition == null || definition.ChildNodes.Count != reference.Elements.Count) {
                return false;
            }
            for (int i = 0; i < reference.Elements.Count; i++) {
                if (reference.Elements[i].GenericParameter != definition.ChildNodes[i]) {
                    return false;
                }
            }
        }
        return true;
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new RuntimeGenericTestCheck();
    private sealed class RuntimeGenericTestVisitor {
        public DiagnosticCollector Reporter;
        internal void CheckTypeTest(WrappedExpression expression) {
            if (IsAllowedInRuntimeTest(expression.Reference.Target)) {
                return;
            }
            Reporter.Report(expression, true, DiagnosticSeverity.Error, "Runtime test for generic type is not allowed.");
        }
        internal void CheckTypeCast(ForwardingSymbol symbol) {
            if (IsAllowedInRuntimeTest(symbol.TypeMap.Target)) {
                return;
            }
            Reporter.Report(symbol, true, DiagnosticSeverity.Error, "Runtime test for generic type is not allowed.");
        }
    }
}
internal sealed class NativeRegionCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// SeenGuids is created fresh for each Analyze call with an initial capacity of 128. Type GUIDs
    /// are collected in the first pass, so a region that reuses a type's GUID is caught in the
    /// second pass and reported on the region.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        NativeRegionVisitor visitor = new NativeRegionVisitor();
        visitor.Reporter = diagnostics;
        visitor.SeenGuids = new Dictionary<Guid, IdentifiedNode>(128);
        ObjectTreeUtil.Traverse<DeclarationBase>(registry, false, new Action<DeclarationBase>(visitor.CheckGuid));
        ObjectTreeUtil.Traverse<IdentifiedNode>(registry, false, new Action<IdentifiedNode>(visitor.CheckRegion));
    }
    private NativeRegionCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new NativeRegionCheck();
    private sealed class NativeRegionVisitor {
        public Dictionary<Guid, IdentifiedNode> SeenGuids;
        public DiagnosticCollector Reporter;
        /// <summary>
        /// Partial types and Guid.Empty are skipped. A type whose GUID is already present is
        /// reported, and the format "{{{0}}}" wraps the upper-cased GUID in literal braces.
        /// </summary>
        internal void CheckGuid(DeclarationBase type) {
            if (type.IsPartial) {
                return;
            }
            if (type.UniqueId != Guid.Empty) {
                if (SeenGuids.ContainsKey(type.UniqueId)) {
                    Reporter.Report(type, true, DiagnosticSeverity.Error, "Duplicate GUID: {{{0}}}", new object[]{type.UniqueId.ToString().ToUpperInvariant()});
                }
                // Uses indexer assignment rather than Add, so a duplicate key overwrites instead
                // of throwing. Type entries keep a null value because only the key's presence is
                // used.
                SeenGuids[type.UniqueId] = null;
            }
        }
        /// <summary>
        /// Runs four checks on each region: its name, GUID uniqueness (Guid.Empty is not excluded
        /// here), whether a NamedNode sibling comes before it, and whether one of the consecutive
        /// NamedNode siblings before it starts with "NATIVE:".
        /// </summary>
        internal void CheckRegion(IdentifiedNode region) {
            // String != is an ordinal, case-sensitive comparison, so "native" or "Native " is
            // reported.
            if (region.Name.Target != "Native") {
                Reporter.Report(region, true, DiagnosticSeverity.Error, "Code regions must be named 'Native'!");
            }
            Guid id = region.Identifier.StoredValue;
            if (SeenGuids.ContainsKey(id)) {
                Reporter.Report(region, true, DiagnosticSeverity.Error, "Duplicate GUID: {{{0}}}", new object[]{id.ToString().ToUpperInvariant()});
            } else {
                // Only the first region with a given GUID is stored. A later duplicate is reported
                // but leaves the table unchanged.
                SeenGuids[id] = region;
            }
            NamedNode comment = ObjectTreeUtil.PreviousSibling(region) as NamedNode;
            if (comment == null) {
                // Returns after this warning, so a region with no preceding comment does not also
                // get the "NATIVE:" message.
                Reporter.Report(region, true, DiagnosticSeverity.Warning, "Code regions must be preceded by a comment!");
                return;
            }
            // Walks back through consecutive NamedNode siblings and stops at the first sibling
            // that is not one. For example, with siblings "NATIVE: init", "see above", then the
            // region, the second step finds the marker.
            bool found = false;
            do {
                // Trim removes leading whitespace, so "  NATIVE: x" matches. The StartsWith call
                // is case-sensitive, so "native:" does not.
                if (comment.Name.Target.Trim().StartsWith("NATIVE:")) {
                    found = true;
                    break;
                }
                comment = ObjectTreeUtil.PreviousSibling(comment) as NamedNode;
            } while (comment != null);
            if (!found) {
                Reporter.Report(region, true, DiagnosticSeverity.Info, "Code region comment must start with: 'NATIVE:'");
            }
        }
    }
}
internal sealed class ConstantInitializerCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Field initializers on OwnerScope nodes are checked first, then constant initializers on
    /// EmptyMember nodes. Each node is reported on its own.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        ConstantInitializerVisitor visitor = new ConstantInitializerVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<OwnerScope>(registry, false, new Action<OwnerScope>(visitor.CheckFieldInitializer));
        ObjectTreeUtil.Traverse<EmptyMember>(registry, false, new Action<EmptyMember>(visitor.CheckConstantInitializer));
    }
    private ConstantInitializerCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new ConstantInitializerCheck();
    /// <summary>
    /// Used on every Symbol found in a field initializer. Only EmptyMember or OwnerScope symbols
    /// whose constness is not Variable count.
    /// </summary>
    private static bool IsConstantReference(Symbol symbol) {
        return (symbol is EmptyMember || symbol is OwnerScope) && CodeExtensions.GetConstness(symbol) != Constness.Variable;
    }
    /// <summary>
    /// The EmptyMember overload is the one the method group binds to in Any&lt;EmptyMember&gt;
    /// below. It skips the type test because the sequence already holds only members.
    /// </summary>
    private static bool IsConstantReference(EmptyMember member) {
        return CodeExtensions.GetConstness(member) != Constness.Variable;
    }
    private sealed class ConstantInitializerVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// Rules run in order. First, a static non-readonly field with an initializer gets an
        /// error, and checking goes on. Only static readonly non-contained fields continue past
        /// that. A missing initializer or a definite one reports and stops. A field type that is
        /// not class, array or delegate gets an error unless the initializer is a
        /// CompositeExpression. Finally, unless the field's constness is Literal, any constant
        /// referenced in the initializer is reported.
        /// </summary>
        internal void CheckFieldInitializer(OwnerScope field) {
            if (field.IsContained) {
                return;
            }
            if (field.IsStatic && field.CallableRef.IsNotDefault && !field.IsReadonly) {
                Reporter.Report(field, true, DiagnosticSeverity.Error, "Non-readonly static fields must not have an initializer!");
            }
            // Non-static and mutable fields stop here, so for them only the first rule above ever
            // applies.
            if (!field.IsStatic || !field.IsReadonly || field.IsContained) {
                return;
            }
            if (field.CallableRef.IsDefault) {
                Reporter.Report(field, true, DiagnosticSeverity.Error, "Invalid initializer expression!");
                return;
            }
            // This return keeps a definite initializer from also being run through the type and
            // constant-reference rules below.
            if (field.CallableRef.Target.IsDefinite) {
                Reporter.Report(field, true, DiagnosticSeverity.Error, "Static readonly field must be converted to constant!");
                return;
            }
            if (!field.Scope4.Target.SatisfiesConstraint(SymbolKind.Class) && !field.Scope4.Target.SatisfiesConstraint(SymbolKind.Array) && !field.Scope4.Target.SatisfiesConstraint(SymbolKind.Delegate) && !(field.CallableRef.Target is CompositeExpression)) {
                Reporter.Report(field, true, DiagnosticSeverity.Error, "Invalid initializer expression!");
            }
            if (CodeExtensions.GetConstness(field) != Constness.Literal) {
                // This two-argument Traverse overload returns the Symbol nodes found under the
                // initializer, and Any stops at the first constant reference. One error is given
                // per field.
                if (ObjectTreeUtil.Traverse<Symbol>(field.CallableRef.Target, null).Any<Symbol>(IsConstantReference)) {
                    Reporter.Report(field, true, DiagnosticSeverity.Error, "Initializer of constant must not refer to another constant!");
                }
            }
        }
        internal void CheckConstantInitializer(EmptyMember member) {
            if (member.IsContained) {
                return;
            }
            // Every EmptyMember under the Arguments target is tested. A single constant reference
            // among them gives one error for the member.
            if (ObjectTreeUtil.Traverse<EmptyMember>(member.Arguments.Target, null).Any<EmptyMember>(IsConstantReference)) {
                Reporter.Report(member, true, DiagnosticSeverity.Error, "Initializer of constant must not refer to another constant!");
            }
        }
    }
}
internal sealed class IncludeDependencyCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Adds an edge from each included type in registry.InstanceMembers to each type its
    /// DependencyCollector requires. Then it repeatedly strips sources and sinks, so only types
    /// that cannot be peeled from either end stay in Remaining. Each cycle extracted from that set
    /// is reported once.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        DependencyGraph<DeclarationBase> graph = new DependencyGraph<DeclarationBase>(null);
        foreach (DeclarationBase type in registry.InstanceMembers) {
            if (ElementFilter.IsIncluded(type)) {
                DependencyCollector collector = new DependencyCollector(type, true);
                foreach (DeclarationBase dependency in collector.RequiredTypes) {
                    graph.AddDependency(type, dependency);
                }
            }
        }
        // Each RemoveSources call can expose new sources, so the loop repeats until none are left.
        // The sink loop below works the same way.
        while (graph.Sources.Count > 0) {
            graph.RemoveSources(null);
        }
        while (graph.Sinks.Count > 0) {
            graph.RemoveSinks(null);
        }
        // ExtractCycle must take nodes out of Remaining, because the loop runs until Remaining is
        // empty.
        while (graph.Remaining.Count > 0) {
            DeclarationBase[] cycle = graph.ExtractCycle(graph.Remaining.First().Value, 0, Compare);
            // The cycle is reported against the registry as a whole. Its text starts from "" and
            // adds "\r\n" plus each full name, so a cycle of A and B reads "\r\nA\r\nB", with a
            // leading line break.
            diagnostics.Report(registry, cycle.Aggregate<DeclarationBase, string>("", Join), DiagnosticSeverity.Error, "Types would have interdependent C++ header includes!");
        }
    }
    /// <summary>
    /// Unlike the other checkers, this instance is typed as the concrete class rather than
    /// Checker&lt;CoreTypeRegistry&gt;.
    /// </summary>
    public static readonly IncludeDependencyCheck Instance = new IncludeDependencyCheck();
    /// <summary>
    /// Orders types by FullName.CompareTo. It is passed to ExtractCycle as the ordering used for
    /// the types in a cycle.
    /// </summary>
    private static int Compare(DeclarationBase first, DeclarationBase second) {
        return first.FullName.CompareTo(second.FullName);
    }
    /// <summary>
    /// The Aggregate step: it appends a CRLF and the type's full name, which is cast to string, to
    /// the text built so far.
    /// </summary>
    private static string Join(string text, DeclarationBase type) {
        return text + "\r\n" + (string)type.FullName;
    }
}
internal sealed partial class CreationExpressionCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// Runs two passes that both call CheckCreation: one over OverloadSet3 nodes and one over
    /// CompositeExpression nodes, each using its own overload.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        CreationExpressionVisitor visitor = new CreationExpressionVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<OverloadSet3>(registry, false, new Action<OverloadSet3>(visitor.CheckCreation));
        ObjectTreeUtil.Traverse<CompositeExpression>(registry, false, new Action<CompositeExpression>(visitor.CheckCreation));
    }
    private CreationExpressionCheck() {
    }
    private static bool IsResultUsed(CompositeExpression expression) {
        // A composite creation's result counts as used only when the expression is imported or
        // initializes a local.
        if (!expression.IsImported && !(expression.Parent is PairNode3)) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// These rules are tried in order and the first match counts as used; a class-typed result also
    /// counts when the call is a member or a local, and otherwise only when its parent is a field,
    /// a local it initializes, a return or a throw.
    /// </summary>
    private static bool IsResultUsed(CallableSymbol callable) {
        if (callable.IsDelegateSite) {
            return true;
        }
        if (callable.IsConversion) {
            return true;
        }
        if (callable.IsImported) {
            return true;
        }
        if (callable.ReturnType.SatisfiesConstraint(SymbolKind.Delegate)) {
            return true;
        }
        if (callable.ReturnType.SatisfiesConstraint(SymbolKind.Class)) {
            if (callable.IsMember) {
                return true;
            }
            if (callable.IsLocalOf) {
                return true;
            }
        }
        // A call whose result is neither delegate- nor class-typed skips the block above and is
        // judged only here. For example, a struct-returning call used as a bare statement, with
        // none of these four parent kinds, counts as unused.
        return callable.Parent is OwnerScope || callable.Parent is PairNode3 || callable.Parent is ReturnNode || callable.Parent is lv;
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new CreationExpressionCheck();
    private sealed partial class CreationExpressionVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// The two checks are independent. One creation can get both the unused-result warning and
        /// the invalid-context error.
        /// </summary>
        internal void CheckCreation(OverloadSet3 creation) {
            if (!IsResultUsed(creation)) {
                Reporter.Report(creation, true, DiagnosticSeverity.Warning, "Result of new() must be stored in a variable!");
            }
            if (!IsValidCreationContext(creation)) {
                Reporter.Report(creation, true, DiagnosticSeverity.Error, "Invalid usage of creation expression!");
            }
        }
    }
}
internal sealed class DebugStatementCheck : Checker<CoreTypeRegistry> {
    /// <summary>
    /// One pass visits every ListNode3 block and warns about each statement that does not belong in
    /// a debug block.
    /// </summary>
    public void Analyze(CoreTypeRegistry registry, DiagnosticCollector diagnostics) {
        DebugStatementVisitor visitor = new DebugStatementVisitor();
        visitor.Reporter = diagnostics;
        ObjectTreeUtil.Traverse<ListNode3>(registry, false, new Action<ListNode3>(visitor.CheckDebugStatement));
    }
    private DebugStatementCheck() {
    }
    public static readonly Checker<CoreTypeRegistry> Instance = new DebugStatementCheck();
    /// <summary>
    /// Negated so it can act as a Where filter that keeps statements that are not assert calls.
    /// </summary>
    private static bool IsNotAssert(Statement2 statement) {
        return !AssertionUtil.IsAssertCall(statement);
    }
    /// <summary>
    /// A null result from Precondition.Match means the statement is not a recognized precondition,
    /// so it is kept for reporting.
    /// </summary>
    private static bool IsNotDebugPrecondition(Statement2 statement) {
        return Precondition.Match(statement) == null;
    }
    private sealed class DebugStatementVisitor {
        public DiagnosticCollector Reporter;
        /// <summary>
        /// Blocks whose RequiredOwner is contained are skipped. Each remaining statement gets its
        /// own warning. For example, a block holding an Assert call, a precondition and an
        /// assignment produces one warning, on the assignment.
        /// </summary>
        internal void CheckDebugStatement(ListNode3 block) {
            if (block.RequiredOwner.IsContained) {
                return;
            }
            foreach (Statement2 statement in block.Children.Where<Statement2>(IsNotAssert).Where(IsNotDebugPrecondition)) {
                Reporter.Report(statement, true, DiagnosticSeverity.Warning, "Only precondition checks and assertions are allowed in debug statements!");
            }
        }
    }
}
