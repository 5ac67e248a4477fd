/*
 * Holds a configuration scope that keeps variable and function declarations, evaluates their
 * values lazily and resolves names locally first, then through imports. It also holds the type
 * model: a lock-guarded global registry of named types, four built-in leaf types, a placeholder
 * for unresolved types and a deferred type that resolves its target on first use. ConfigScope.Find
 * creates values with a declaration's ResolvedType.CreateValue. It checks function arguments with
 * IsConvertibleTo. Register bumps registryVersion, which invalidates cached short names.
 * ConfiguratorObject turns values into objects through TargetType.MatchConversion, and the static
 * helpers read and write keyed entries in ScopedSettings.
 */
using System;

internal sealed partial class ConfigScope : IResolver, IStringNode, IStringContainer, ConfigBase {
    /// <summary>
    /// Field set that GetSubset scans for a member whose Script equals the requested script name.
    /// When this is null, every named subset resolves to VariableScope.Empty.
    /// </summary>
    [Expression]
    internal readonly FieldSet Script;
    /// <summary>
    /// External implementations keyed by function name. Find looks here, on the scope held by the
    /// declaration's Reference.Symbols, when a function declaration has no initializer.
    /// </summary>
    internal readonly IDictionaryBase<string, Producer> Functions;
    /// <summary>
    /// Declarations in the order Declare received them; Count reports its length. Redeclaring a
    /// name appends again, while DeclarationsByName keeps only the last entry.
    /// </summary>
    internal readonly IIndexedList<VariableDeclaration> Declarations;
    internal readonly IDictionaryBase<string, VariableDeclaration> DeclarationsByName;
    /// <summary>
    /// Per-name index compared with NextIndex in Find to judge whether a cached value is stale.
    /// Declare stores NextIndex - 1 and Find stores NextIndex after caching.
    /// </summary>
    internal readonly IDictionaryBase<string, int> ScopeLevels;
    /// <summary>
    /// Version of each cached value at the moment Find stored it, compared with the value's current
    /// Version on the next read.
    /// </summary>
    internal readonly IDictionaryBase<string, int> ValueVersions;
    /// <summary>
    /// Import names tried in order by GetSchema after a local miss, and used as qualifying prefixes
    /// by LookupSymbol.
    /// </summary>
    private readonly IIndexedList<string> imports;
    /// <summary>
    /// Cache of evaluated variable values, filled by Find and SetVariable.
    /// </summary>
    internal readonly ConfigTable Values;
    /// <summary>
    /// Offset taken from ConfigRevision in Declare. Added to Values.NodeRevision, it gives
    /// NextIndex.
    /// </summary>
    internal int ScopeOffset;
    public int Count {
        get {
            return Declarations.Length;
        }
    }
    public ISequence<string> Keys {
        get {
            return DeclarationsByName.FirstKeys;
        }
    }
    /// <summary>
    /// Changes whenever the value table's revision moves or Declare recomputes the offset. Cached
    /// values are tied to the index in force when they were stored.
    /// </summary>
    public int NextIndex {
        get {
            return ScopeOffset + Values.NodeRevision;
        }
    }
    /// <summary>
    /// The offset is refreshed before the level is stored, so NextIndex reflects the current
    /// revision. Storing NextIndex - 1 makes the level differ from NextIndex while the revision
    /// stays put, so an already cached value for this name is re-evaluated on the next Find unless
    /// its Version changed.
    /// </summary>
    public void Declare(VariableDeclaration declaration) {
        ScopeOffset = ConfigRevision.GetOffset(this);
        Declarations.Add(declaration);
        DeclarationsByName.SetValue(declaration.Name, declaration);
        ScopeLevels.SetValue(declaration.Name, NextIndex - 1);
    }
    /// <summary>
    /// True when the name is declared locally or in any import, as resolved by GetSchema.
    /// </summary>
    public bool ContainsField(string name) {
        return GetSchema(name) != null;
    }
    /// <summary>
    /// A null name means this scope itself. Otherwise the first script member whose Script string
    /// equals scriptName supplies its Symbols, and no match yields VariableScope.Empty.
    /// </summary>
    public IStringNode GetSubset(string scriptName) {
        if (scriptName == null) {
            return this;
        }
        if (Script != null) {
            for (int i = 0; i < Script.Members.Length; i++) {
                NameNormalizer member = Script.Members.GetAt(i);
                if (member.Script != null && !(scriptName != member.Script)) {
                    return member.Symbols;
                }
            }
        }
        return VariableScope.Empty;
    }
    /// <summary>
    /// Local declarations win over imported ones, and an earlier import wins over a later one. The
    /// first non-null lookup is returned, and null comes back only when every place misses.
    /// </summary>
    public VariableDeclaration GetSchema(string name) {
        VariableDeclaration declaration;
        if ((declaration = DeclarationsByName.GetValueOrDefault(name, null)) != null) {
            return declaration;
        }
        for (int i = 0; i < imports.Length; i++) {
            if ((declaration = GetSubset(imports.GetAt(i)).GetSchema(name)) != null) {
                return declaration;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns null for an undeclared name rather than throwing.
    /// </summary>
    public ConfigType FindType(string name) {
        VariableDeclaration declaration;
        if ((declaration = GetSchema(name)) == null) {
            return null;
        }
        return declaration.ResolvedType;
    }
    /// <summary>
    /// A null arguments array means a variable read with caching. Any non-null array, even an empty
    /// one, means a function call that is never cached.
    /// </summary>
    public ConfigValue Find(string name, ConfigValue[] arguments = null) {
        ConfigValue value;
        if (arguments == null) {
            ConfigValue cached = Values.Find(name, null);
            value = cached;
            // Because && binds tighter than ||, the value is rebuilt when nothing is cached, or
            // when the stored level differs from NextIndex and the value's Version still equals
            // the stored one. Example: level 5, NextIndex 7, stored version 3. A value at version
            // 3 is re-evaluated, one at version 4 is kept, and a level of 7 keeps it.
            if (cached == null || ScopeLevels.GetValueOrDefault(name, 0) != NextIndex && ValueVersions.GetValueOrDefault(name, 0) == value.Version) {
                VariableDeclaration declaration;
                if ((declaration = GetSchema(name)) == null) {
                    return null;
                }
                // A declaration with parameters is a function, so reading it without arguments is
                // rejected.
                if (declaration.ChildrenOrEmpty.Length > 0) {
                    throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", declaration, "Missing arguments");
                }
                // The initializer receives the type's fresh value and this scope as resolver, and
                // its result replaces that value. Without an initializer the fresh value is cached
                // as is.
                value = declaration.ResolvedType.CreateValue();
                if (declaration.Initializer != null) {
                    value = declaration.Initializer.Evaluate(this, value);
                }
                // Storing the version and NextIndex lets the next read with the same index return
                // this cached value.
                Values.Add(name, value);
                ValueVersions.SetValue(name, value.Version);
                ScopeLevels.SetValue(name, NextIndex);
            }
        } else {
            VariableDeclaration function;
            if ((function = GetSchema(name)) == null) {
                return null;
            }
            Producer producer;
            // Without a body the call needs an external producer. With a body, producer stays null
            // and the initializer is evaluated at the end instead.
            if (function.Initializer == null) {
                producer = ((ConfigScope)(object)function.Reference.Symbols).Functions.GetValueOrDefault(name, null);
                if (producer == null) {
                    throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, "Function has no implementation.");
                }
            } else {
                producer = null;
            }
            // Fewer arguments than parameters is allowed, because the missing trailing parameters
            // take their defaults below.
            if (arguments.Length > function.ChildrenOrEmpty.Length) {
                throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, "Too many arguments");
            }
            // Parameters are bound in a fresh VariableScope layered on this scope, so argument
            // names shadow outer names only inside this call.
            VariableScope locals = new VariableScope(this);
            int index = 0;
            // The index stops at the smaller of the argument and parameter counts, and the
            // defaults loop continues from it. Example: with 3 parameters and 1 argument, the
            // index ends at 1, so parameters 1 and 2 need initializers.
            for (; index < function.ChildrenOrEmpty.Length; index++) {
                if (index >= arguments.Length) {
                    break;
                }
                VariableDeclaration parameter = function.ChildrenOrEmpty.GetAt(index);
                ConfigType argumentType;
                ConfigValue argument = arguments[index];
                argumentType = argument.ValueType;
                // A type mismatch is tolerated only when the argument is null and the parameter
                // type is a reference type; among the built-ins, these are string and path.
                if (!argumentType.IsConvertibleTo(parameter.ResolvedType, false)) {
                    if (!argument.IsNull || !parameter.ResolvedType.IsReference) {
                        throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, TextBuilder.CreateFormatter("Bad parameter '#': expected '#', got '#'!").AddText(parameter.Name, null).AddValue((object)parameter.ResolvedType).FinishWith((object)argumentType));
                    }
                }
                locals.BindSymbol(parameter.Name, parameter.ResolvedType).CopyFrom(argument);
            }
            // Constraints are checked only after every supplied argument is bound, so a condition
            // evaluated against locals can see the other arguments. Defaulted parameters are not
            // bound yet at this point.
            for (int i = 0; i < arguments.Length; i++) {
                VariableDeclaration parameter = function.ChildrenOrEmpty.GetAt(i);
                ConfigValue argument = arguments[i];
                if (parameter.HasValue && !parameter.CheckCondition(argument, locals)) {
                    throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, TextBuilder.CreateFormatter("Bad parameter '#': value '#' violates constraint '#'!").AddText(parameter.Name, null).AddValue((object)argument).FinishWith((object)parameter.Value));
                }
            }
            // Each unsupplied parameter must have an initializer or the call fails. The
            // initializer is evaluated with this scope, not locals, as resolver, and the slot
            // bound for the parameter is passed in as the target value.
            for (; index < function.ChildrenOrEmpty.Length; index++) {
                VariableDeclaration parameter = function.ChildrenOrEmpty.GetAt(index);
                if (parameter.Initializer == null) {
                    throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, TextBuilder.CreateParser("Missing parameter: '#'").FinishWith(parameter.Name, null));
                }
                parameter.Initializer.Evaluate(this, locals.BindSymbol(parameter.Name, parameter.ResolvedType));
            }
            // An external producer receives the arguments gathered from locals in parameter order.
            // A body is evaluated with locals as resolver and no starting value.
            if (producer != null) {
                value = ConfigValueWrap.CallExternal(producer, function, ConfigLookup.CreateArguments(locals, function.ChildrenOrEmpty));
            } else {
                value = function.Initializer.Evaluate(locals, null);
            }
            // The return value's constraint is checked against this scope, not the call's locals.
            if (function.HasValue && !function.CheckCondition(value, this)) {
                throw ConfigException.FunctionCallNotAllowed("ConfigScript_Scope.GetValueNull", function, TextBuilder.CreateEncoder("Return value '#' violates constraint '#'!").AddValue((object)value).FinishWith((object)function.Value));
            }
        }
        return value;
    }
    /// <summary>
    /// Resolves a type name through the global registry, trying each import as a qualifying prefix.
    /// </summary>
    public ConfigType LookupSymbol(string name) {
        return ConfigType.TryGet(name, imports, null);
    }
    /// <summary>
    /// Writes into the existing value object rather than replacing it, and returns early when the
    /// new value already equals it. Only Values is touched; ScopeLevels and ValueVersions are left
    /// as they are.
    /// </summary>
    public void SetVariable(string name, ConfigValue value) {
        ConfigValue current;
        if ((current = Values.Find(name, null)) == null) {
            VariableDeclaration declaration = DeclarationsByName.GetValueOrDefault(name, null);
            // Only local declarations are consulted here, not imports. A name must be declared as
            // a direct reference before its first assignment.
            if (declaration == null || !declaration.IsDirectReference) {
                throw ConfigException.UnresolvedIdentifier("ConfigScript_Scope.SetVariable", name);
            }
            current = declaration.ResolvedType.CreateValue();
            Values.Add(name, current);
        }
        if (current.Equals(value)) {
            return;
        }
        current.CopyFrom(value);
    }
    /// <summary>
    /// Every map hashes and compares names with StringUtil and starts with a capacity of 12.
    /// </summary>
    internal ConfigScope(IIndexedList<string> imports, FieldSet script) {
        this.imports = imports;
        Script = script;
        Functions = new ConfigHashMap<string, Producer>(StringUtil.HashString, StringUtil.EqualStrings, 12);
        Declarations = new ArrayList<VariableDeclaration>(12);
        DeclarationsByName = new ConfigHashMap<string, VariableDeclaration>(StringUtil.HashString, StringUtil.EqualStrings, 12);
        ValueVersions = new ConfigHashMap<string, int>(StringUtil.HashString, StringUtil.EqualStrings, 12);
        ScopeLevels = new ConfigHashMap<string, int>(StringUtil.HashString, StringUtil.EqualStrings, 12);
        Values = new ConfigTable(null);
    }
}
internal abstract partial class ConfigType : SyntaxNode, System.IEquatable<ConfigType> {
    /// <summary>
    /// Global name-to-type map created by the first Register call. All reads and writes happen
    /// under ThreadLock, except in ResetRegistry.
    /// </summary>
    [Allocated]
    private static IDictionaryBase<string, ConfigType> registry;
    /// <summary>
    /// Sorted snapshot built lazily by AllTypes. Register and ResetRegistry drop it.
    /// </summary>
    [Allocated]
    private static ConfigType[] sortedTypes;
    /// <summary>
    /// Incremented by each Register, so a cached short name computed against an older registry is
    /// recomputed.
    /// </summary>
    [Allocated]
    private static int registryVersion;
    /// <summary>
    /// Array type returned by MakeArray, created on first request and dropped by ClearCache.
    /// </summary>
    private ConfigArrayType arrayType;
    [Expression]
    internal TinmanModule Origin;
    /// <summary>
    /// Cached result of GetShortName with no imports or base type. It is valid only while
    /// shortNameVersion equals registryVersion, and the constructor sets the version to -1 so the
    /// first call always computes.
    /// </summary>
    private string shortName;
    private int shortNameVersion;
    public abstract bool IsReference {
        get;
    }
    public abstract string TypeName {
        get;
    }
    public abstract ConfigValue CreateValue();
    /// <summary>
    /// Built once under the lock, copied from the registry values and sorted by TypeName. Later
    /// calls return the same array until a registration clears it, and no registry yields an empty
    /// array.
    /// </summary>
    public static ConfigType[] AllTypes {
        get {
            ThreadLock.Enter();
            try {
                if (sortedTypes == null) {
                    Comparison2<ConfigType> comparison = new Comparison2<ConfigType>(CompareByName);
                    if (registry == null) {
                        sortedTypes = new ConfigType[0];
                    } else {
                        sortedTypes = registry.SecondValues.ToArray();
                    }
                    ArrayUtil2<ConfigType>.Sort(sortedTypes, comparison);
                }
                return sortedTypes;
            } finally {
                ThreadLock.Exit();
            }
        }
    }
    public virtual bool IsSealed {
        get {
            return false;
        }
    }
    public virtual bool IsComposite {
        get {
            return false;
        }
    }
    public virtual bool IsBoolean {
        get {
            return false;
        }
    }
    public virtual bool IsClass {
        get {
            return false;
        }
    }
    public virtual bool IsValueEnum {
        get {
            return false;
        }
    }
    public virtual bool IsReadOnly {
        get {
            return false;
        }
    }
    public virtual bool IsNullable {
        get {
            return false;
        }
    }
    public virtual bool IsNumber {
        get {
            return false;
        }
    }
    public virtual bool IsPath {
        get {
            return false;
        }
    }
    /// <summary>
    /// Plain means resolved (not read-only), not composite and not a class.
    /// </summary>
    public bool IsPlain {
        get {
            return IsResolved && !IsComposite && !IsClass;
        }
    }
    public virtual bool IsString {
        get {
            return false;
        }
    }
    public virtual bool IsLeaf {
        get {
            return false;
        }
    }
    /// <summary>
    /// Read-only types count as unresolved; UnresolvedType is read-only, so it is never resolved.
    /// </summary>
    public bool IsResolved {
        get {
            return !IsReadOnly;
        }
    }
    [Hook]
    public virtual VariableDeclaration[] Fields {
        get {
            return NoFields;
        }
    }
    public TinmanModule Source {
        get {
            return Origin;
        }
    }
    /// <summary>
    /// Throwing wrapper over TryGet without imports or a base type.
    /// </summary>
    [Factory]
    public static ConfigType Get(string name) {
        ConfigType type = TryGet(name, null, null);
        if (type == null) {
            throw ConfigException.NoSuchType("ConfigType.Get", name);
        }
        return type;
    }
    /// <summary>
    /// Lookup order: the five built-in names without locking; then, under the lock, an exact
    /// registry hit; then each import as a prefix; last, a unique registered type whose name ends
    /// in "." plus the name. Example: with imports ["a.b"], name "b" resolves as "a.b", while name
    /// "c" tries "a.b.c".
    /// </summary>
    [Factory]
    public static ConfigType TryGet(string name, IReadOnlyList<string> imports = null, ClassType baseType = null) {
        if (name == null) {
            return null;
        }
        if (name.Equals(Bool.TypeName)) {
            return Bool;
        }
        if (name.Equals(Number.TypeName)) {
            return Number;
        }
        if (name.Equals(Path.TypeName)) {
            return Path;
        }
        if (name.Equals(Text.TypeName)) {
            return Text;
        }
        if (name.Equals(ClassType.ObjectType.TypeName)) {
            return ClassType.ObjectType;
        }
        ThreadLock.Enter();
        ConfigType found;
        try {
            found = null;
            if (registry != null) {
                if ((found = registry.GetValueOrDefault(name, null)) != null) {
                    return found;
                }
                if (imports != null) {
                    for (int i = 0; i < imports.Length; i++) {
                        string prefix = imports.GetAt(i);
                        string fullName;
                        // An import that already ends with the name, as a whole or after a dot, is
                        // used as the full name instead of being extended with it.
                        if (prefix.EndsWith(name) && (prefix.Length == name.Length || prefix[prefix.Length - name.Length - 1] == '.')) {
                            fullName = prefix;
                        } else {
                            fullName = TextBuilder.ConcatThree(prefix, ".", name);
                        }
                        if ((found = registry.GetValueOrDefault(fullName, null)) != null) {
                            return found;
                        }
                    }
                }
                // The suffix search is optionally limited to subtypes of baseType. A second match
                // means the short name is ambiguous, so null is returned.
                foreach (ConfigType candidate in registry.SecondValues) {
                    if (baseType == null || candidate.IsSameOrSubtype(baseType)) {
                        string candidateName = candidate.TypeName;
                        if (candidateName.EndsWith(name) && candidateName[candidateName.Length - name.Length - 1] == '.') {
                            if (found != null) {
                                return null;
                            }
                            found = candidate;
                        }
                    }
                }
            }
        } finally {
            ThreadLock.Exit();
        }
        return found;
    }
    /// <summary>
    /// The name is looked up only when the type is first used, so it may name a type registered
    /// later.
    /// </summary>
    [Factory]
    public static ConfigType CreateDeferred(string name) {
        return new DeferredType(name);
    }
    /// <summary>
    /// Throwing wrapper around the AsArray hook, which returns null for non-array types.
    /// </summary>
    public ConfigArrayType AsArray2() {
        ConfigArrayType array = AsArray();
        if (array == null) {
            throw ConfigException.NotArrayType("ConfigType.AsArray", this);
        }
        return array;
    }
    [Hook]
    public virtual ConfigArrayType AsArray() {
        return null;
    }
    /// <summary>
    /// Throwing wrapper around the TryAsClass hook.
    /// </summary>
    public ClassType AsClass() {
        ClassType classType = TryAsClass();
        if (classType == null) {
            throw ConfigException.NotClassType("ConfigType.AsClass", this);
        }
        return classType;
    }
    [Hook]
    public virtual ClassType TryAsClass() {
        return null;
    }
    /// <summary>
    /// Throwing wrapper around the AsEnum hook.
    /// </summary>
    public EnumType AsEnum2() {
        EnumType enumType = AsEnum();
        if (enumType == null) {
            throw ConfigException.NotEnumType("ConfigType.AsEnum", this);
        }
        return enumType;
    }
    [Hook]
    public virtual EnumType AsEnum() {
        return null;
    }
    /// <summary>
    /// Equality is by TypeName, so distinct instances that report the same name compare equal,
    /// including a DeferredType and its resolved target.
    /// </summary>
    public bool Equals(ConfigType other) {
        if ((object)this == (object)other) {
            return true;
        }
        if (other == null) {
            return false;
        }
        return TypeName == other.TypeName;
    }
    /// <summary>
    /// The value is wrapped in a literal and run through Convert. Success needs a new expression
    /// rather than the literal itself, and, when requiredType is given, a result type that is the
    /// same as it or a subtype. Read-only targets, and composite values going into non-leaf types,
    /// fail at once.
    /// </summary>
    public bool CanConvert(ConfigValue value, ConfigType requiredType = null) {
        if (!IsLeaf && value.ValueType.IsComposite || IsReadOnly) {
            return false;
        }
        HexLiteralExpression literal = new HexLiteralExpression(value, false);
        ConfigExpression converted = this.Convert(literal, new TypeVisitSet());
        if (converted == null || (object)converted == (object)literal || requiredType != null && !converted.ResultType.IsSameOrSubtype(requiredType)) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Skips conversion entirely when the expression is already assignable to this type.
    /// </summary>
    public ConfigExpression Convert(ConfigExpression expression) {
        if (expression.IsAssignableTo(this)) {
            return expression;
        }
        return this.Convert(expression, new TypeVisitSet());
    }
    /// <summary>
    /// Built-in types override this to test a kind flag instead of name equality.
    /// </summary>
    public virtual bool IsSameOrSubtype(ConfigType other) {
        return Equals(other);
    }
    [Hook]
    public virtual bool IsConvertibleTo(ConfigType other, bool strict = false) {
        return IsSameOrSubtype(other);
    }
    /// <summary>
    /// Obtains the default through this type's cached array type, so repeated calls reuse the same
    /// ConfigArrayType.
    /// </summary>
    [HotPath]
    public ConfigValue DefaultValue() {
        return MakeArray().CreateValue().NewInstance();
    }
    /// <summary>
    /// The base maps any nullable type to Unknown. DeferredType overrides this to return its
    /// resolved target.
    /// </summary>
    public virtual ConfigType Simplify() {
        if (!IsNullable) {
            return this;
        }
        return Unknown;
    }
    /// <summary>
    /// If the type is not under baseType, the base type restriction is dropped. Only class and
    /// value-enum types are shortened. Calls with imports or a base type bypass the cache, and the
    /// plain result is cached per registry version because a new registration can change which
    /// suffix resolves uniquely.
    /// </summary>
    public virtual string GetShortName(IReadOnlyList<string> imports = null, ClassType baseType = null) {
        if (baseType != null && !IsSameOrSubtype(baseType)) {
            return GetShortName(imports, null);
        }
        string fullName = TypeName;
        if (!IsClass && !IsValueEnum) {
            return fullName;
        }
        if (imports != null && imports.Length > 0 || baseType != null) {
            return ShortenName(fullName, imports, baseType);
        }
        ThreadLock.Enter();
        try {
            if (shortName != null && shortNameVersion == registryVersion) {
                return shortName;
            }
            shortName = ShortenName(fullName, null, null);
            shortNameVersion = registryVersion;
            return shortName;
        } finally {
            ThreadLock.Exit();
        }
    }
    /// <summary>
    /// The cached field is read without the lock; only the write is locked. The instance created by
    /// this call is the one returned.
    /// </summary>
    [HotPath]
    public virtual ConfigArrayType MakeArray() {
        ConfigArrayType cached = arrayType;
        if (cached != null) {
            return cached;
        }
        ThreadLock.Enter();
        ConfigArrayType created;
        try {
            arrayType = created = new ConfigArrayType(this);
        } finally {
            ThreadLock.Exit();
        }
        return created;
    }
    public override string ToString() {
        return SourceCodeExtensions.ToSourceCode(this, 100, "  ", FormatOptions.None);
    }
    /// <summary>
    /// Every type starts with the diagnostics module as its origin and an invalid short-name cache.
    /// </summary>
    protected ConfigType() {
        Origin = DiagnosticsModule.Instance;
        shortNameVersion = -1;
    }
    /// <summary>
    /// Names must be unique; a duplicate throws before anything changes. A successful registration
    /// invalidates the sorted snapshot and every cached short name.
    /// </summary>
    internal static void Register(ConfigType type) {
        ThreadLock.Enter();
        try {
            if (registry == null) {
                registry = new ConfigHashMap<string, ConfigType>(StringUtil.HashString, StringUtil.EqualStrings, 256);
            }
            string name = type.TypeName;
            if (registry.ContainsKey(name)) {
                throw ConfigException.TypeAlreadyExists("ConfigType.AddConfigType", name);
            }
            registry.SetValue(name, type);
            sortedTypes = null;
            registryVersion++;
        } finally {
            ThreadLock.Exit();
        }
    }
    private static int CompareByName(ConfigType left, ConfigType right) {
        return StringUtil.CompareStrings(left.TypeName, right.TypeName);
    }
    /// <summary>
    /// Clears caches on the built-in singletons and on every registered type before dropping the
    /// registry, and restarts versioning at 0.
    /// </summary>
    internal static void ResetRegistry() {
        Bool.ClearCache();
        Number.ClearCache();
        Path.ClearCache();
        Text.ClearCache();
        ClassType.ObjectType.ClearCache();
        Unknown.ClearCache();
        if (registry != null) {
            foreach (ConfigType type in registry.SecondValues) {
                type.ClearCache();
            }
            registry.Clear();
            registry = null;
        }
        sortedTypes = null;
        registryVersion = 0;
    }
    /// <summary>
    /// The cached array type is detached before its own caches are cleared, so the next MakeArray
    /// builds a fresh one.
    /// </summary>
    internal virtual void ClearCache() {
        shortName = null;
        shortNameVersion = -1;
        ConfigType cachedArray = arrayType;
        arrayType = null;
        if (cachedArray != null) {
            cachedArray.ClearCache();
        }
    }
    /// <summary>
    /// The base matches nothing beyond an identity conversion: it accepts the expression only when
    /// its type is already the same or a subtype. A read-only type accepts nothing.
    /// </summary>
    internal virtual ConfigExpression MatchConversion(ConfigExpression expression, bool strict, TypeVisitSet visited) {
        if (IsReadOnly) {
            return null;
        }
        if (!expression.ResultType.IsSameOrSubtype(this)) {
            return null;
        }
        return expression;
    }
    /// <summary>
    /// Returns the input unchanged when it is read-only, assignable or strictly convertible.
    /// Otherwise it tries a strict match, falls back to a loose one if the strict attempt gave null
    /// or the unchanged input, and returns the input rather than null when both fail.
    /// </summary>
    internal ConfigExpression Convert(ConfigExpression expression, TypeVisitSet visited) {
        if (expression.ResultType.IsReadOnly || expression.IsAssignableTo(this)) {
            return expression;
        }
        if (expression.IsConvertibleTo(this, true)) {
            return expression;
        }
        ConfigExpression converted = MatchConversion(expression, true, visited);
        if (converted == null || (object)converted == (object)expression) {
            converted = MatchConversion(expression, false, visited);
        }
        if (converted == null) {
            return expression;
        }
        return converted;
    }
    /// <summary>
    /// Walks the name's dotted suffixes from the left and keeps the shortest one that TryGet
    /// resolves back to this very instance. Example: for "a.b.C" it tries "b.C", then "C". If "C"
    /// is ambiguous, TryGet returns null and "b.C" is kept.
    /// </summary>
    private string ShortenName(string fullName, IReadOnlyList<string> imports, ClassType baseType) {
        string shortest;
        string rest = shortest = fullName;
        while (true) {
            int dot;
            if ((dot = rest.IndexOf(".")) < 0) {
                break;
            }
            string suffix;
            if ((object)TryGet(suffix = rest.Substring(dot + 1), imports, baseType) == (object)this) {
                shortest = suffix;
            }
            rest = suffix;
        }
        return shortest;
    }
    /// <summary>
    /// The built-in types are shared singletons matched by name in TryGet before the registry is
    /// consulted.
    /// </summary>
    [Singleton]
    public static readonly ConfigType Bool = new BooleanType();
    /// <summary>
    /// Placeholder for unresolved types. It is read-only, so conversions and matches involving it
    /// fail.
    /// </summary>
    [Singleton]
    public static readonly ConfigType Unknown = new UnresolvedType("?");
    [Singleton]
    public static readonly ConfigType Number = new NumberType();
    [Singleton]
    public static readonly ConfigType Path = new PathType();
    [Singleton]
    public static readonly ConfigType Text = new StringType();
    /// <summary>
    /// Shared empty field list returned by types without fields.
    /// </summary>
    private static readonly VariableDeclaration[] NoFields = new VariableDeclaration[0];
}
/// <summary>
/// Bool converts to number and string in both strict and loose mode, and its fresh value is false.
/// </summary>
internal sealed class BooleanType : ConfigType {
    public override bool IsReference {
        get {
            return false;
        }
    }
    public override bool IsBoolean {
        get {
            return true;
        }
    }
    public override string TypeName {
        get {
            return "bool";
        }
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return other.IsBoolean;
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        if (IsSameOrSubtype(other)) {
            return true;
        }
        if (other.IsNumber) {
            return true;
        }
        if (other.IsString) {
            return true;
        }
        return false;
    }
    public override ConfigValue CreateValue() {
        return new ConfigBoolean(false);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        writer.Write("bool", false);
    }
    public BooleanType() {
    }
}
/// <summary>
/// Tracks types already visited during conversion matching, with strict and loose visits kept in
/// separate lazily created lists. A type seen in strict mode can therefore still be visited in
/// loose mode. AddVisited returns whatever the list's Add returns.
/// </summary>
internal sealed class TypeVisitSet {
    private IMutableList<ConfigType> strictVisited;
    private IMutableList<ConfigType> looseVisited;
    public bool AddVisited(ConfigType type, bool strict) {
        if (strict) {
            if (strictVisited == null) {
                strictVisited = new KeyBuffer<ConfigType>(new Equality<ConfigType>(EqualityHelper<ConfigType>.Default), 12);
            }
            return strictVisited.Add(type);
        }
        if (looseVisited == null) {
            looseVisited = new KeyBuffer<ConfigType>(new Equality<ConfigType>(EqualityHelper<ConfigType>.Default), 12);
        }
        return looseVisited.Add(type);
    }
    public TypeVisitSet() {
    }
}
/// <summary>
/// A named placeholder that is read-only, matches no type and converts to nothing. Its fresh value
/// is the shared empty value.
/// </summary>
internal sealed class UnresolvedType : ConfigType {
    private readonly string name;
    public override bool IsReference {
        get {
            return false;
        }
    }
    public override bool IsReadOnly {
        get {
            return true;
        }
    }
    public override string TypeName {
        get {
            return name;
        }
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return false;
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        return false;
    }
    public override ConfigType Simplify() {
        return ConfigType.Unknown;
    }
    public override string GetShortName(IReadOnlyList<string> imports = null, ClassType baseType = null) {
        return name;
    }
    /// <summary>
    /// Builds a new array type on each call instead of using the base cache.
    /// </summary>
    public override ConfigArrayType MakeArray() {
        return new ConfigArrayType(this);
    }
    public override ConfigValue CreateValue() {
        return ConfigValue.EmptyValue;
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        writer.Write(name, false);
    }
    internal UnresolvedType(string name) {
        this.name = name;
    }
}
/// <summary>
/// Forwards almost every query to Target, so it behaves like its resolved type once resolution
/// succeeds and like Unknown before. It always reports itself as nullable.
/// </summary>
internal sealed class DeferredType : ConfigType {
    private ConfigExpression expression;
    private Transform transform;
    private string typeName;
    private ConfigType resolved;
    public override bool IsReference {
        get {
            return Target.IsReference;
        }
    }
    public override bool IsSealed {
        get {
            return Target.IsSealed;
        }
    }
    public override bool IsComposite {
        get {
            return Target.IsComposite;
        }
    }
    public override bool IsBoolean {
        get {
            return Target.IsBoolean;
        }
    }
    public override bool IsClass {
        get {
            return Target.IsClass;
        }
    }
    public override bool IsValueEnum {
        get {
            return Target.IsValueEnum;
        }
    }
    public override bool IsReadOnly {
        get {
            return Target.IsReadOnly;
        }
    }
    public override bool IsNullable {
        get {
            return true;
        }
    }
    public override bool IsNumber {
        get {
            return Target.IsNumber;
        }
    }
    public override bool IsPath {
        get {
            return Target.IsPath;
        }
    }
    public override bool IsString {
        get {
            return Target.IsString;
        }
    }
    public override bool IsLeaf {
        get {
            return Target.IsLeaf;
        }
    }
    public override VariableDeclaration[] Fields {
        get {
            return Target.Fields;
        }
    }
    public override string TypeName {
        get {
            return Target.TypeName;
        }
    }
    public override ConfigArrayType AsArray() {
        return Target.AsArray();
    }
    public override ClassType TryAsClass() {
        return Target.TryAsClass();
    }
    public override EnumType AsEnum() {
        return Target.AsEnum();
    }
    public override void CollectNodes(Point point, IMatchTest<ConfigNode> matches) {
        Target.CollectNodes(point, matches);
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return Target.IsSameOrSubtype(other);
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        return Target.IsConvertibleTo(other, strict);
    }
    /// <summary>
    /// Returns the target once it is resolved and not read-only; until then it keeps itself so
    /// resolution can still happen later.
    /// </summary>
    public override ConfigType Simplify() {
        ConfigType target = Target;
        if (!target.IsReadOnly) {
            return target;
        }
        return this;
    }
    public override string GetShortName(IReadOnlyList<string> imports = null, ClassType baseType = null) {
        return Target.GetShortName(imports, baseType);
    }
    /// <summary>
    /// A new array type wraps the deferred type itself, so the array also resolves lazily.
    /// </summary>
    public override ConfigArrayType MakeArray() {
        return new ConfigArrayType(this);
    }
    public override string ToString() {
        return Target.ToString();
    }
    public override void Validate(ErrorCollector errors) {
        Target.Validate(errors);
    }
    public override ConfigValue CreateValue() {
        return Target.CreateValue();
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        Target.WriteTo(writer, settings);
    }
    /// <summary>
    /// A name is retried on every access until TryGet finds it, and then the name is dropped. For
    /// an expression, read-only result types are discarded before and after the optional transform.
    /// Once resolved is set, later accesses return it without consulting the expression, and the
    /// expression and transform are released only when it is constant. Unresolved access yields
    /// Unknown.
    /// </summary>
    private ConfigType Target {
        get {
            if (resolved == null) {
                if (typeName != null) {
                    if ((resolved = ConfigType.TryGet(typeName, null, null)) != null) {
                        typeName = null;
                    }
                } else if (expression != null) {
                    resolved = expression.ResultType;
                    if (resolved.IsReadOnly) {
                        resolved = null;
                    }
                    if (transform != null && resolved != null && !resolved.IsReadOnly) {
                        resolved = transform.Invoke(resolved);
                        if (resolved.IsReadOnly) {
                            resolved = null;
                        }
                    }
                    if (resolved != null && expression.IsConstant) {
                        expression = null;
                        transform = null;
                    }
                }
            }
            if (resolved != null) {
                return resolved;
            }
            return ConfigType.Unknown;
        }
    }
    internal DeferredType(string typeName) {
        this.typeName = typeName;
    }
    internal DeferredType(ConfigExpression expression, Transform transform) {
        this.expression = expression;
        this.transform = transform;
    }
    internal override ConfigExpression MatchConversion(ConfigExpression expression, bool strict, TypeVisitSet visited) {
        return Target.MatchConversion(expression, strict, visited);
    }
}
/// <summary>
/// Number converts to bool and string in both modes, but to value enums only when not strict. Its
/// fresh value is 0.
/// </summary>
internal sealed class NumberType : ConfigType {
    public override bool IsReference {
        get {
            return false;
        }
    }
    public override bool IsNumber {
        get {
            return true;
        }
    }
    public override string TypeName {
        get {
            return "number";
        }
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return other.IsNumber;
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        if (IsSameOrSubtype(other)) {
            return true;
        }
        if (other.IsBoolean) {
            return true;
        }
        if (other.IsValueEnum) {
            return !strict;
        }
        if (other.IsString) {
            return true;
        }
        return false;
    }
    public override ConfigValue CreateValue() {
        return new NumberConfigValue(0d);
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        writer.Write("number", false);
    }
    public NumberType() {
    }
}
/// <summary>
/// Path is a reference type that converts to bool and string in both modes.
/// </summary>
internal sealed class PathType : ConfigType {
    public override bool IsReference {
        get {
            return true;
        }
    }
    public override bool IsPath {
        get {
            return true;
        }
    }
    public override string TypeName {
        get {
            return "path";
        }
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return other.IsPath;
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        if (IsSameOrSubtype(other)) {
            return true;
        }
        if (other.IsBoolean) {
            return true;
        }
        if (other.IsString) {
            return true;
        }
        return false;
    }
    public override ConfigValue CreateValue() {
        return new PathConfigValue();
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        writer.Write("path", false);
    }
    public PathType() {
    }
}
/// <summary>
/// String is a reference type that converts to bool, value enums, number and path only in
/// non-strict mode.
/// </summary>
internal sealed class StringType : ConfigType {
    public override bool IsReference {
        get {
            return true;
        }
    }
    public override bool IsString {
        get {
            return true;
        }
    }
    public override string TypeName {
        get {
            return "string";
        }
    }
    public override bool IsSameOrSubtype(ConfigType other) {
        return other.IsString;
    }
    public override bool IsConvertibleTo(ConfigType other, bool strict = false) {
        if (IsSameOrSubtype(other)) {
            return true;
        }
        if (other.IsBoolean) {
            return !strict;
        }
        if (other.IsValueEnum) {
            return !strict;
        }
        if (other.IsNumber) {
            return !strict;
        }
        return other.IsPath && !strict;
    }
    public override ConfigValue CreateValue() {
        return new StringConfigValue();
    }
    public override void WriteTo(CodeWriter writer, ScopedSettings settings) {
        writer.Write("string", false);
    }
    public StringType() {
    }
}
/// <summary>
/// Maps configuration values to objects of T and back, reusing an object already attached to the
/// value when one exists.
/// </summary>
internal abstract class ConfiguratorObject<T> : DescriptorBase<T>, IResolverFactory, INamed, IDirectoryProvider where T : class, IFactory {
    /// <summary>
    /// A null value yields NullInstance. A value of another type is run through a strict match
    /// against TargetType and evaluated, and must then really be a subtype, or NotAssignable is
    /// thrown. Then an object stored for the value's version is reused, with Disposable wrappers
    /// unwrapped; otherwise the value is deserialized and the new object is attached with Resolve.
    /// </summary>
    public sealed override T FromValue(ConfigValue value) {
        if (value.IsNull) {
            return NullInstance();
        }
        ConfigValue source = value;
        if (!value.ValueType.IsSameOrSubtype(TargetType)) {
            ConfigExpression converted = TargetType.MatchConversion(new HexLiteralExpression(source, false), true, new TypeVisitSet());
            if (converted == null) {
                throw ConfigException.NotAssignable("ConfiguratorObject.FromValue", source.ValueType, TargetType);
            }
            source = converted.Evaluate(null, null);
            if (!source.ValueType.IsSameOrSubtype(TargetType)) {
                throw ConfigException.NotAssignable("ConfiguratorObject.FromValue", source.ValueType, TargetType);
            }
        }
        T result;
        int version = source.Version;
        if ((object)(result = source.GetElement(version) as T) != null) {
            Disposable disposable;
            if ((disposable = (object)result as Disposable) != null) {
                result = (T)(object)disposable.Unwrap();
            }
        }
        if ((object)result == null) {
            source.Resolve((object)(result = Deserialize(source)));
        }
        return result;
    }
    public IFactory BuildConfig(ConfigValue value) {
        return FromValue(value);
    }
    /// <summary>
    /// Null maps to NullValue. A value from the ToValueCore hook gets the instance attached, and
    /// when the hook returns null the instance serializes itself.
    /// </summary>
    public sealed override ConfigValue Serialize(T instance) {
        if ((object)instance == null) {
            return ConfigValue.NullValue;
        }
        ConfigValue value;
        if ((value = ToValueCore(instance)) != null) {
            return value.Resolve((object)instance);
        }
        return instance.ToConfig();
    }
    [Hook]
    public virtual void Apply(ConfigValue value, ErrorCollector errors) {
    }
    /// <summary>
    /// Requires TargetType to be a class type, and otherwise reports the value's type name as
    /// missing.
    /// </summary>
    protected override T Deserialize(ConfigValue value) {
        ClassType classType = TargetType.TryAsClass();
        if (classType == null) {
            throw ConfigException.NoSuchType("ConfiguratorObject.DoFromValue", value.ValueType.GetShortName(null, null));
        }
        return (T)(object)classType.ConfigureDelegate(value);
    }
    [Hook]
    protected virtual ConfigValue ToValueCore(T instance) {
        return null;
    }
    protected ConfiguratorObject() {
    }
}
internal static partial class ConfigContextExtensions {
    /// <summary>
    /// Reads the expected type and then clears it with Declare, the same call the setters use for a
    /// null argument, so it is consumed once.
    /// </summary>
    public static ConfigType TakeExpectedType(ScopedSettings settings) {
        ConfigType type = settings.Find("expected-type") as ConfigType;
        settings.Declare("expected-type");
        return type;
    }
    public static void SetExpectedType(ScopedSettings settings, ConfigType type) {
        settings.Set("expected-type", (object)type);
    }
    /// <summary>
    /// False for non-array types; otherwise true when the element type is plain.
    /// </summary>
    public static bool IsPlainArray(ConfigType type) {
        ConfigArrayType arrayType;
        if ((arrayType = ConfigArrayType.FromType(type)) == null) {
            return false;
        }
        return arrayType.Element.IsPlain;
    }
    [HotPath]
    public static string JoinScoped(string scope, string name) {
        if (scope != null && name != null) {
            return TextBuilder.ConcatThree(scope, "::", name);
        }
        if (scope != null) {
            return scope;
        }
        return name;
    }
    [HotPath]
    public static string GetNamespace(string name) {
        if (name == null) {
            return null;
        }
        int dot;
        if ((dot = name.LastIndexOf(".")) < 0) {
            return null;
        }
        return name.Substring(0, dot);
    }
    [HotPath]
    public static string GetSimpleName(string name) {
        if (name == null) {
            return null;
        }
        int dot;
        if ((dot = name.LastIndexOf(".")) < 0) {
            return name;
        }
        return name.Substring(dot + 1);
    }
    [HotPath]
    public static FilePath GetResolver(ScopedSettings settings) {
        FilePath resolver;
        if ((resolver = settings.Find("resolver") as FilePath) != null) {
            return resolver;
        }
        return null;
    }
    /// <summary>
    /// A null or empty resolver clears the entry; otherwise its normalized form is stored.
    /// </summary>
    public static void SetResolver(ScopedSettings settings, FilePath resolver) {
        if (resolver == null || resolver.IsEmpty) {
            settings.Declare("resolver");
            return;
        }
        settings.Set("resolver", (object)resolver.Normalized);
    }
    [HotPath]
    public static IResolver GetScope(ScopedSettings settings) {
        IResolver scope;
        if ((scope = settings.Find("scope") as IResolver) != null) {
            return scope;
        }
        NameNormalizer script;
        if ((script = GetScript(settings)) != null) {
            return script.Symbols;
        }
        return VariableScope.Empty;
    }
    public static void SetScope(ScopedSettings settings, IResolver scope) {
        if (scope == null) {
            settings.Declare("scope");
            return;
        }
        settings.Set("scope", (object)scope);
    }
    [HotPath]
    public static NameNormalizer GetScript(ScopedSettings settings) {
        return settings.Find("script") as NameNormalizer;
    }
    public static void SetScript(ScopedSettings settings, NameNormalizer script) {
        if (script == null) {
            settings.Declare("script");
            return;
        }
        settings.Set("script", (object)script);
    }
    /// <summary>
    /// With an expected type, the node is written inside a pushed settings scope so the expected
    /// type is visible only to that write. Pop restores the outer settings.
    /// </summary>
    public static void WriteWithType(CodeWriter writer, CodeNode node, ConfigType expectedType, ScopedSettings settings) {
        if (expectedType == null) {
            writer.Write(node, settings);
            return;
        }
        settings.ResetScope();
        SetExpectedType(settings, expectedType);
        writer.Write(node, settings);
        settings.Pop();
    }
    /// <summary>
    /// Writes nothing and returns false when the expected type equals the type by name, and returns
    /// true whenever it wrote.
    /// </summary>
    public static bool WriteType(CodeWriter writer, ConfigType type, ConfigType expectedType, ScopedSettings settings) {
        if (expectedType == null) {
            writer.Write(type, settings);
        } else if (!expectedType.Equals(type)) {
            settings.ResetScope();
            SetExpectedType(settings, expectedType);
            writer.Write(type, settings);
            settings.Pop();
        } else {
            return false;
        }
        return true;
    }
}
