/// <summary>
/// Represents a call to a named function, optionally qualified by a type name, that is looked up in
/// configTypes. ResolveFunction performs the lookup lazily. Whenever the declaration it finds
/// changes, it rebuilds convertedArguments with each argument coerced to its parameter's type.
/// CollectNodes, Validate, EvaluateCore and CollectFunctionCalls call it before relying on that
/// array. Validation checks argument types and argument count against the declaration's children,
/// while source output always writes the original arguments.
/// </summary>
internal sealed class FunctionCallExpression : ConfigExpression
{
    private readonly ConfigExpression[] arguments;
    /// <summary>
    /// Stays null until ResolveFunction finds a declaration, and is reset to null when a lookup
    /// finds none.
    /// </summary>
    private ConfigExpression[] convertedArguments;
    private readonly string typeName;
    private readonly string memberName;
    private readonly Point position;
    private readonly IStringContainer configTypes;
    private VariableDeclaration resolvedFunction;
    public bool IsCall => true;
    /// <summary>
    /// Only unqualified calls count as constant.
    /// </summary>
    public override bool IsConstant => this.typeName == null;

    public override int Precedence => 14;

    public override void CollectNodes(Point point, IMatchTest<ConfigNode> nodes)
    {
        base.CollectNodes(point, nodes);
        this.ResolveFunction();
        // The coerced arguments are walked when a function was found; otherwise the raw arguments
        // are walked.
        if (this.convertedArguments != null)
        {
            ConfigExpression[] converted = this.convertedArguments;
            foreach (ConfigExpression argument in converted)
            {
                argument.CollectNodes(point, nodes);
            }
            return;
        }
        ConfigExpression[] array = this.arguments;
        foreach (ConfigExpression argument in array)
        {
            argument.CollectNodes(point, nodes);
        }
    }
    public override void Validate(ErrorCollector errors)
    {
        VariableDeclaration function = this.ResolveFunction();
        if (function == null)
        {
            // An unresolved call reports the qualified name, then still hands each argument, with
            // its index, to the collector.
            errors.Report(CompileErrors.NameUnresolved(this.position, ConfigContextExtensions.QualifiedName(this.typeName, this.memberName)));
            for (int i = 0; i < this.arguments.Length; i++)
            {
                errors.Report(i, this.arguments[i]);
            }
            return;
        }
        if (function.ResolvedType.IsReadOnly)
        {
            errors.Report(CompileErrors.TypeNotInferred(this.position, ConfigContextExtensions.QualifiedName(this.typeName, this.memberName)));
        }
        // The declaration's children are the parameters, starting at index 0, and are checked
        // against the coerced arguments.
        FunctionCallExpression.ValidateArguments(errors, function.ChildrenOrEmpty, function.ChildrenOrEmpty.Length, 0, this.convertedArguments, this.position);
    }
    protected override ConfigType ComputeResultType
    {
        get
        {
            ConfigType result;
            try
            {
                result = ConfigResolver.GetReturnType(this.configTypes, this.typeName, this.memberName);
            }
            catch (ConfigException)
            {
                return ConfigType.UnknownType;
            }
            if (result == null)
            {
                return ConfigType.UnknownType;
            }
            return result;
        }
    }
    protected override ConfigValue EvaluateCore(IStringNode scope, ConfigValue target)
    {
        if (target == null)
        {
            return ConfigValue.EmptyValue;
        }
        this.ResolveFunction();
        // The call runs against the scope's subset for typeName, passing the coerced arguments and
        // the original scope.
        IStringNode typeScope = scope.GetSubset(this.typeName);
        target.CopyFrom(ConfigLookup.Call(typeScope, this.memberName, this.convertedArguments, scope));
        return target;
    }

    protected override void CollectFunctionCalls(IStringNode scope, IIndexedList<VariableDeclaration> calls)
    {
        ConfigExpression[] array = this.arguments;
        // The calls inside the arguments are collected before this function's own declaration,
        // which is left out when unresolved.
        foreach (ConfigExpression argument in array)
        {
            argument.CollectCalls(scope, calls);
        }
        VariableDeclaration function = this.ResolveFunction();
        if (function == null)
        {
            return;
        }
        calls.Add(function);
    }
    protected override bool Resolve() => ChildrenCheck<ConfigExpression>.Resolve(this.arguments);
    protected override void WriteSourceCore(CodeWriter writer, ScopedSettings settings)
    {
        // A qualified call is written as Type::member(...).
        if (this.typeName != null)
        {
            writer.Write(this.typeName);
            writer.Write("::");
        }
        writer.Write(this.memberName, WriteMode.Identifier);
        writer.OpenParen();
        for (int i = 0; i < this.arguments.Length; i++)
        {
            if (i > 0)
            {
                writer.Comma(true).Space(true);
            }
            // The original arguments are written, not the coerced ones.
            this.arguments[i].WriteTo(writer, settings);
        }
        writer.Close();
    }
    internal FunctionCallExpression(IStringContainer configTypes, string typeName, string memberName, Point srcPosition, ConfigExpression[] arguments)
    {
        this.typeName = typeName;
        this.memberName = memberName;
        this.position = srcPosition;
        this.arguments = arguments;
        this.configTypes = configTypes;
    }
    /// <summary>
    /// firstParameter shifts argument i to parameter i + firstParameter. Example: 3 parameters,
    /// firstParameter 1 and one argument give end = min(2, 3) = 2. Parameter 1 is checked against
    /// argument 0, and parameter 2 must have an initializer or an argument-count error is reported.
    /// </summary>
    internal static void ValidateArguments(ErrorCollector errors, IReadOnlyList<VariableDeclaration> parameters, int parameterCount, int firstParameter, ConfigExpression[] arguments, Point position)
    {
        for (int i = 0; i < arguments.Length; i++)
        {
            errors.Report(i, arguments[i]);
        }
        int end = MathUtil.Min(arguments.Length + firstParameter, parameterCount);
        for (int j = firstParameter; j < end; j++)
        {
            VariableDeclaration parameter = parameters.GetAt(j);
            ConfigType argumentType;
            ConfigType parameterType = parameter.ResolvedType;
            ConfigExpression argument = arguments[j - firstParameter];
            // Checks run only when both types are resolved and the argument is not directly
            // assignable. No conversion at all is reported as an invalid value, and a forward
            // conversion without a reverse one as a conversion that may fail.
            if ((argumentType = argument.ResultType).IsResolved && parameterType.IsResolved && !argument.IsAssignableTo(parameterType))
            {
                if (!argument.IsConvertibleTo(parameterType, false))
                {
                    errors.Report(j - firstParameter, CompileErrors.InvalidFieldValue(argument, parameter, argumentType, parameterType), null);
                }
                else if (!argument.IsConvertibleTo(parameterType, true))
                {
                    errors.Report(j - firstParameter, CompileErrors.ConversionMayFail(argument, argumentType, parameterType), null);
                }
            }
        }
        for (int k = end; k < parameterCount; k++)
        {
            if (parameters.GetAt(k).Initializer == null)
            {
                errors.Report(CompileErrors.InvalidArgumentCount(position));
                // Only one count error is reported for missing arguments, however many parameters
                // without initializers lack one.
                break;
            }
        }
        // Too many arguments are reported separately; e.g. 4 arguments for 3 parameters with
        // firstParameter 0.
        if (arguments.Length + firstParameter > parameterCount)
        {
            errors.Report(CompileErrors.InvalidArgumentCount(position));
        }
    }

    private VariableDeclaration ResolveFunction()
    {
        // The configTypes subset for typeName is cast to IResolver and asked for the member's
        // declaration.
        VariableDeclaration function = ((IResolver)this.configTypes.GetSubset(this.typeName)).GetSchema(this.memberName);
        // The arguments are coerced again only when the declaration differs from the one found by
        // the last lookup.
        if (this.resolvedFunction != function)
        {
            this.resolvedFunction = function;
            if (function != null)
            {
                this.convertedArguments = new ConfigExpression[this.arguments.Length];
                // Arguments beyond the parameter count are kept unconverted; e.g. with 3 arguments
                // and 2 parameters, two are coerced and the third is copied.
                int count = MathUtil.Min(this.arguments.Length, function.ChildrenOrEmpty.Length);
                for (int i = 0; i < count; i++)
                {
                    this.convertedArguments[i] = function.ChildrenOrEmpty.GetAt(i).ResolvedType.Coerce(this.arguments[i]);
                }
                for (int j = count; j < this.convertedArguments.Length; j++)
                {
                    this.convertedArguments[j] = this.arguments[j];
                }
            }
            else
            {
                this.convertedArguments = null;
            }
        }
        return function;
    }
}
