/// <summary>
/// Base class for configuration expression nodes. Subclasses supply precedence, result type,
/// evaluation, call collection and source writing through abstract members, and this class wraps
/// them. ResultType caches the computed type for constant expressions, Evaluate supplies a default
/// scope and target before calling EvaluateCore, and WriteTo adds parentheses by comparing
/// precedences through the shared settings. The static factories parse source text with the
/// grammar's "expr" rule and bind the tree with optional context.
/// </summary>
internal abstract class ConfigExpression : SyntaxNode
{
    private ConfigType cachedResultType;
    /// <summary>
    /// 0 means not yet decided, 1 means cachedResultType is valid, and -1 means the expression is
    /// not constant and its type is recomputed on every read.
    /// </summary>
    private int resultTypeState;
    [Indexed]
    public abstract int Precedence
    {
        get;
    }
    protected abstract ConfigType ComputeResultType
    {
        get;
    }

    protected abstract ConfigValue EvaluateCore(IStringNode scope, ConfigValue target);

    protected abstract void CollectFunctionCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls);

    protected abstract void WriteSourceCore(CodeWriter writer, ScopedSettings settings);
    public ConfigType ResultType
    {
        get
        {
            if (this.resultTypeState > 0)
            {
                return this.cachedResultType;
            }
            if (this.resultTypeState < 0)
            {
                return this.ComputeResultType;
            }
            // A constant expression's type is computed once and cached, but only when it is not
            // read-only. An unknown type leaves the state at 0, so the next read tries again.
            if (this.IsConstant)
            {
                this.cachedResultType = this.ComputeResultType;
                if (!this.cachedResultType.IsReadOnly)
                {
                    this.resultTypeState = 1;
                }
                return this.cachedResultType;
            }
            // Non-constant expressions are marked, so later reads skip the IsConstant check.
            this.resultTypeState = -1;
            return this.ComputeResultType;
        }
    }
    [Indexed]
    public virtual bool IsConstant
    {
        get
        {
            return true;
        }
    }
    public virtual bool IsNullLiteral
    {
        get
        {
            return false;
        }
    }
    public string FullName
    {
        get
        {
            // The first call, with null, only tests whether this node is an identifier. The second
            // collects the parts, which are joined with dots; e.g. a, b, c gives "a.b.c".
            if (!this.TryGetIdentifier(null))
            {
                return null;
            }
            ArrayList<string> arr = new ArrayList<string>(12);
            IIndexedList<string> values = arr;
            this.TryGetIdentifier(arr);
            CharArrayBuilder builder = new CharArrayBuilder(32);
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append('.', 1);
                }
                builder.Append(values.GetAt(i));
            }
            return builder.ToString();
        }
    }
    [Factory]
    public static ConfigExpression ParseExpression(string source, IResolver resolver = null, ConfigType typeExpected = null) => ConfigExpression.ParseExpressionWithScope(source, resolver, typeExpected, null);
    [Factory]
    public static ConfigExpression ParseExpressionWithScope(string source, IResolver resolver, ConfigType typeExpected, FilePath locationDefault)
    {
        SourceText sourceI = TokenReader.FromString(source);
        NameSyntax resultx = ParserExtensions.ParseToTree(NameNormalizer.ConfigGrammar.GetInstance().GetRule("expr"), sourceI);
        return ConfigExpression.BindExpression(sourceI, resultx, resolver, typeExpected, locationDefault);
    }
    [Factory]
    public static ConfigExpression BindExpression(SourceText source, NameSyntax result, IResolver resolver = null, ConfigType typeExpected = null, FilePath locationDefault = null)
    {
        // Only non-null values are stored, so binding sees just the expected type, resolver and
        // default location that were actually supplied.
        ScopedSettings userInfo = new ScopedSettings();
        if (typeExpected != null)
        {
            ConfigContextExtensions.SetContext(userInfo, typeExpected);
        }
        if (resolver != null)
        {
            ConfigContextExtensions.SetContext(userInfo, resolver);
        }
        if (locationDefault != null)
        {
            ConfigContextExtensions.SetContext(userInfo, locationDefault);
        }
        return (ConfigExpression)result.Build(source, userInfo);
    }
    public virtual bool TryGetIdentifier(IMatchTest<string> fields = null) => false;
    public ConfigValue Evaluate(IStringNode scope = null, ConfigValue target = null)
    {
        ConfigType resultType = this.ResultType;
        IStringNode actualScope;
        if (scope == null)
        {
            actualScope = VariableScope.Empty;
        }
        else
        {
            actualScope = scope;
        }
        ConfigValue actualTarget;
        if (target == null)
        {
            // Without a target and with an unknown result type there is nothing to create, so the
            // shared empty value is returned and EvaluateCore is not called.
            if (resultType.IsReadOnly)
            {
                return ConfigValue.EmptyValue;
            }
            actualTarget = resultType.CreateValue();
        }
        else
        {
            actualTarget = target;
        }
        ConfigValue result = this.EvaluateCore(actualScope, actualTarget);
        // Every result is tagged with this expression as its origin.
        result.Origin = this;
        return result;
    }
    public IReadOnlyList<VariableDeclaration> CollectCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls = null)
    {
        IIndexedList<VariableDeclaration> list = calls;
        if (list == null)
        {
            // When no list is supplied, a new one is created and returned.
            list = new ArrayList<VariableDeclaration>(12);
        }
        this.CollectFunctionCalls(scope, list);
        return list;
    }
    public ConfigType Convert(Transform transform = null)
    {
        ConfigType type = this.ResultType;
        if (type.IsResolved)
        {
            if (transform != null)
            {
                return transform(type);
            }
            return type;
        }
        // An unresolved type is wrapped in a DeferredType that keeps this expression and the
        // transform to apply later.
        return new DeferredType(this, transform);
    }
    public bool IsAssignableTo(ConfigType type)
    {
        // A null literal fits any reference type, whatever its own result type is.
        if (this.IsNullLiteral && type.IsReference)
        {
            return true;
        }
        return this.ResultType.IsSameOrSubtype(type);
    }
    public bool IsConvertibleTo(ConfigType type, bool reverse = false)
    {
        if (this.IsNullLiteral && type.IsReference)
        {
            return true;
        }
        return this.ResultType.IsConvertibleTo(type, reverse);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings)
    {
        int p = settings.GetInt("Precedence", 0);
        int my = this.Precedence;
        // Parentheses are added when the enclosing precedence (0 at top level) is negative or
        // higher than this node's absolute precedence; e.g. an addition (10) inside a
        // multiplication (11) is parenthesized.
        bool mp = p < 0 || p > MathUtil.Abs(my);
        if (mp)
        {
            writer.OpenParen();
        }
        // This node's precedence is pushed in a fresh scope so that children compare against it,
        // then popped to restore the parent's value.
        settings.ResetScope();
        settings.SetInt("Precedence", my);
        this.WriteSourceCore(writer, settings);
        settings.Pop();
        if (mp)
        {
            writer.Close();
        }
    }
    protected ConfigExpression()
    {
    }
}
