/*
 * Holds an instance of a class type as a table of named field values, along with the actual type
 * chosen when the instance is created, which may be a subtype of the declared one. InitializeAs
 * builds the table from the type's field list and initializers. CopyFrom shares another instance's
 * table and caches. Find returns stored fields directly, but builds container-valued fields
 * through the type's configurator and caches them against the table's revision. WriteTo chooses
 * between a short form, a positional form and an aligned named form, using CountSignificantFields,
 * ComputedSize and initializer defaults to decide what to leave out. A null table means the value
 * is null.
 */
using System;

/// <summary>
/// A config value that represents an instance of a class type with named fields.
/// </summary>
internal sealed partial class ClassConfigValue : ConfigValue, IStringNode, IStringContainer, ConfigBase
{
    /// <summary>
    /// The type this value was created for; null stands for the root object type, as resolved by
    /// DeclaredType.
    /// </summary>
    private readonly ClassType declaredType;
    /// <summary>
    /// Holds the element recorded by Resolve, tagged with the Version at that time; null while the
    /// value is null.
    /// </summary>
    private SingleEntryCache cache;
    private ConfigTable table;
    /// <summary>
    /// Set by InitializeAs to the declared type or a subtype of it, and reset to the declared type
    /// when null is assigned.
    /// </summary>
    private ClassType actualType;
    /// <summary>
    /// Maps a field name to the table revision its computed value was built at, plus that value;
    /// Find reuses an entry only while the revision still equals Version.
    /// </summary>
    private IDictionaryBase<string, Pair<int, ConfigValue>> virtualCache;

    public override bool AsBool
    {
        // A class value reads as true whenever it has a table and false when null; setting it from
        // a bool is not supported.
        get => !this.IsNull;
        set => throw ConfigException.NoConversion("ConfigValue_Class.Bool", ConfigType.Boolean, this.ValueType);
    }
    public int Count => this.table.Count;
    public override IStringNode Fields
    {
        // The fields view is this object itself, through its IStringNode members; a null value has
        // no fields and throws instead.
        get
        {
            if (this.table == null)
                throw ConfigException.NullValue("ConfigValue_Class.Fields");

            return this;
        }
    }
    public override bool IsNull => this.table == null;
    public ISequence<string> Keys => this.table.Keys;
    public override ConfigType ValueType
    {
        get
        {
            if (this.actualType != null)
                return this.actualType;

            return this.DeclaredType;
        }
    }
    public override int Version
    {
        // Version follows the table's revision, so a field change invalidates cached virtual
        // fields and Resolve entries; a null value reports 0.
        get
        {
            if (this.table != null)
                return this.table.NodeRevision;

            return 0;
        }
    }
    /// <summary>
    /// Records the element against the current Version unless there is no cache (the value is null)
    /// or the value is a singleton; in every case returns this.
    /// </summary>
    public override ConfigValue Resolve(object element)
    {
        if (this.cache == null || this.IsSingleton)
            return this;

        this.cache.SetCached(element, this.Version);
        return this;
    }
    /// <summary>
    /// Reads back the element stored by Resolve; null when there is no cache.
    /// </summary>
    public override object GetElement(int index)
    {
        if (this.cache != null)
            return this.cache.GetCached(index);

        return null;
    }
    public bool ContainsField(string name) => this.table.ContainsField(name);
    /// <summary>
    /// A null name asks for the whole node; any other name yields the empty scope.
    /// </summary>
    public IStringNode GetSubset(string name)
    {
        if (name == null)
            return this;

        return VariableScope.Empty;
    }
    public VariableDeclaration GetSchema(string name) => null;
    /// <summary>
    /// Returns null when the actual type has no field of that name.
    /// </summary>
    public ConfigType FindType(string name)
    {
        VariableDeclaration field = this.actualType.FindField(name, true);
        if (field == null)
            return null;

        return field.ResolvedType;
    }
    /// <summary>
    /// Calls with arguments yield null. Plain stored values come straight from the table. For a
    /// value that reports IsContainer, the field's value is built by the configurator and kept in
    /// virtualCache until Version changes.
    /// </summary>
    public ConfigValue Find(string name, ConfigValue[] args = null)
    {
        if (args != null)
            return null;

        ConfigValue value = this.table.Find(name, null);
        if (value == null)
            return null;

        if (!value.IsContainer)
            return value;

        VariableDeclaration field = this.actualType.GetField(name, true);
        Pair<int, ConfigValue> cached = this.virtualCache.GetValueOrDefault(field.Name, default(Pair<int, ConfigValue>));
        // A cache hit needs the entry's revision to equal the current Version. For example, an
        // entry stored at revision 4 is ignored once a field edit moves the table to revision 5.
        if (cached.First == this.Version)
            return cached.Second;

        // The entry is cleared before recomputing, so if the configurator or handler throws, the
        // previous value is not left behind.
        this.virtualCache.SetValue(field.Name, default(Pair<int, ConfigValue>));
        // A fresh default of the field's type is the target that the handler fills in place.
        value = field.ResolvedType.Default();

        IResolverFactory configurator = this.actualType.Configurator;
        if (configurator == null)
            throw ConfigException.NoConfigurator("ConfigValue_Class.GetValueNull", this.ValueType);

        Handler handler = field.metadata;
        IFactory factory;
        // Parse and archive I/O failures while building the factory are rethrown as a
        // virtual-field error naming the actual type and the field.
        try
        {
            factory = configurator.BuildConfig(this);
        }
        catch (ParseException e)
        {
            throw ConfigException.VirtualFieldError("ConfigValue_Class.GetValueNull", this.actualType.TypeName, field.Name, e.Info);
        }
        catch (ArchiveIoException e)
        {
            throw ConfigException.VirtualFieldError("ConfigValue_Class.GetValueNull", this.actualType.TypeName, field.Name, e.Info);
        }

        // Factories that need disposal are released after the handler runs, even when the handler
        // throws.
        Disposable disposable = factory as Disposable;
        if (disposable != null)
        {
            try
            {
                ConfigValueWrap.GetVirtual(handler, factory, field, value);
            }
            finally
            {
                disposable.Dispose();
            }
        }
        else
            ConfigValueWrap.GetVirtual(handler, factory, field, value);

        // Stored with the revision read now, so later calls at the same Version return this same
        // object.
        this.virtualCache.SetValue(field.Name, Pair<int, ConfigValue>.Create(this.Version, value));
        return value;
    }
    /// <summary>
    /// The requested type must be the declared type or a subtype of it; null selects the declared
    /// type.
    /// </summary>
    public override ConfigValue InitializeAs(ConfigType type)
    {
        ClassType declared = this.DeclaredType;
        ClassType actual;
        if (type == null)
            actual = declared;
        else
        {
            if (!type.IsSameOrSubtype(declared))
                throw ConfigException.NotAssignable("ConfigValue_Class.New", type, declared);

            actual = type.AsClass();
        }

        if (actual.IsSealed)
            throw ConfigException.AbstractClassInstantiation("ConfigValue_Class.New", actual);

        // Mutability is checked before Reset and before any state is replaced, so a refused call
        // leaves the old table intact.
        this.AssertMutable("ConfigValue_Class.New");
        this.Reset();

        this.actualType = actual;
        this.table = new ConfigTable(null);
        // Each field of the actual type gets an entry in declaration order. Extern fields hold
        // EmptyValue placeholders. Other fields get a default of their type, and the initializer,
        // if any, evaluates into it.
        for (int i = 0; i < actual.FieldCount; i++)
        {
            VariableDeclaration field = actual.GetFieldAt(i);
            if (field.IsExtern)
                this.table.Add(field.Name, ConfigValue.EmptyValue);
            else
            {
                ConfigValue value = field.ResolvedType.Default();
                this.table.Add(field.Name, value);
                if (field.Initializer != null)
                    field.Initializer.Evaluate(null, value);
            }
        }

        // Both caches start empty for the new table, dropping anything computed for a previous
        // one.
        this.virtualCache = new ConfigHashMap<string, Pair<int, ConfigValue>>(StringUtil.Hasher, StringUtil.Comparer, 12);
        this.cache = new SingleEntryCache();
        return this;
    }
    /// <summary>
    /// Assigning null drops the table and caches and resets the actual type to the declared one. A
    /// non-null source must be of the declared type or a subtype. Its table and caches are then
    /// shared by reference rather than copied, so both values see the same field entries.
    /// </summary>
    public override ConfigValue CopyFrom(ConfigValue that)
    {
        this.AssertMutable("ConfigValue_Class.Set");

        ClassType declared = this.DeclaredType;
        if (that.IsNull)
        {
            this.Reset();
            this.table = null;
            this.virtualCache = null;
            this.actualType = declared;
            this.cache = null;
            return base.CopyFrom(that);
        }

        if (!that.ValueType.IsSameOrSubtype(declared))
            throw ConfigException.NotAssignable("ConfigValue_Class.Set", that.ValueType, declared);

        ClassConfigValue other = (ClassConfigValue)that;
        this.Reset();
        this.table = other.table;
        this.virtualCache = other.virtualCache;
        this.actualType = other.actualType;
        this.cache = other.cache;
        return base.CopyFrom(that);
    }
    /// <summary>
    /// Clears the state of each field value in turn. A ConfigException during lookup is reported as
    /// impossible and ends the walk, leaving later fields uncleared.
    /// </summary>
    public override void ClearState()
    {
        base.ClearState();

        if (this.table == null)
            return;

        foreach (string name in this.table.Keys)
        {
            ConfigValue value;
            try
            {
                value = this.table.Find(name, null);
            }
            catch (ConfigException e)
            {
                TinmanException.ReportImpossible("ConfigValue_Class.ValidateFlush", e);
                return;
            }

            if (value != null)
                value.ClearState();
        }
    }
    /// <summary>
    /// Null writes "null". The short form is used when the expected type accepts the first field
    /// alone. A parenthesised positional list is used when the value is small enough, or "first @
    /// Type(rest)" when the first field is nested. Otherwise a block with one aligned "name =
    /// value" per line is written.
    /// </summary>
    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        if (this.IsNull)
        {
            writer.Write("null", false);
            return;
        }

        ConfigType scope = ConfigContextExtensions.GetExpectedType(opts);
        int significant = this.CountSignificantFields();
        if (this.TryWriteShortForm(writer, opts, scope, this.actualType, significant))
            return;

        int size = this.Size;
        // Extern fields are left out unless the "include-virtual-fields" option is true.
        bool hideExtern = !opts.GetBool("include-virtual-fields", false);
        bool nested = this.HasNestedFirstField(significant);

        // The positional form needs a non-negative Size, or a nested first field with exactly two
        // significant fields. Hidden fields on the type block this form only while extern fields
        // are being included.
        if ((!this.actualType.HasHiddenFields || hideExtern) && (size >= 0 || nested && significant == 2))
        {
            // With a nested first field, that field's value is written first, then "@" and the
            // type, and the remaining fields follow as positional arguments.
            if (nested)
            {
                VariableDeclaration first = this.actualType.GetFieldAt(0);
                ConfigValue firstValue;
                try
                {
                    firstValue = this.Find(first.Name, null);
                }
                catch (ConfigException e)
                {
                    TinmanException.ReportImpossible("ConfigValue_Class.WriteSourceCode", e);
                    return;
                }

                ConfigContextExtensions.WriteNode(writer, firstValue, first.ResolvedType, opts);
                writer.Space(true).Write("@", false).Space(true);
                ConfigContextExtensions.WriteNode(writer, this.actualType, scope, opts);
                writer.OpenCall().Indent(1);
                this.WriteArguments(writer, opts, true, false);
                writer.CloseParenthesis().Unindent(1);
                return;
            }

            writer.OpenParenthesis().Indent(1);
            bool typeWritten = ConfigContextExtensions.WriteTypeName(writer, this.actualType, scope, opts);
            this.WriteArguments(writer, opts, false, typeWritten);
            writer.CloseParenthesis().Unindent(1);
            return;
        }

        if (nested)
        {
            VariableDeclaration first = this.actualType.GetFieldAt(0);
            ConfigValue firstValue;
            try
            {
                firstValue = this.Find(first.Name, null);
            }
            catch (ConfigException e)
            {
                TinmanException.ReportImpossible("ConfigValue_Class.WriteSourceCode", e);
                return;
            }

            ConfigContextExtensions.WriteNode(writer, firstValue, first.ResolvedType, opts);
            writer.NewLine(1).Write("@", false).Space(true);
            if (scope != null && scope.Equals(this.actualType))
                scope = null;
        }

        ConfigContextExtensions.WriteTypeName(writer, this.actualType, scope, opts);
        writer.EnsureNewLine().OpenParenthesis().Indent(1).NewLine(1);

        // In the named form, the nested first field was already written before the "@", so the
        // first non-extern field is skipped once.
        bool skipFirst = nested;
        int width = 0;
        IIndexedList<Pair<VariableDeclaration, ConfigValue>> entries = new ArrayList<Pair<VariableDeclaration, ConfigValue>>(12);
        for (int i = 0; i < this.actualType.FieldCount; i++)
        {
            VariableDeclaration field = this.actualType.GetFieldAt(i);
            if (field.IsExtern && hideExtern)
                continue;

            if (skipFirst && !field.IsExtern)
            {
                skipFirst = false;
                continue;
            }

            ConfigValue value;
            try
            {
                value = this.Find(field.Name, null);
            }
            catch (ConfigException)
            {
                value = ConfigValue.EmptyValue;
            }

            // Fields equal to their initializer's value are omitted; an initializer that throws
            // compares as EmptyValue.
            if (field.Initializer != null)
            {
                ConfigValue initial;
                try
                {
                    initial = field.Initializer.Evaluate(null, null);
                }
                catch (ConfigException)
                {
                    initial = ConfigValue.EmptyValue;
                }

                if (initial.Equals(value))
                    continue;
            }

            // Names are padded to the longest kept name. For example, with "x" and "width" kept,
            // "x" gets four spaces so both "=" signs line up.
            width = MathUtil.Max(width, field.Name.Length);
            entries.Add(Pair<VariableDeclaration, ConfigValue>.Create(field, value));
        }

        bool separator = false;
        for (int i = 0; i < entries.Length; i++)
        {
            Pair<VariableDeclaration, ConfigValue> entry = entries.GetAt(i);
            VariableDeclaration field = entry.First;
            ConfigValue value = entry.Second;

            // Commas go between entries only, never after the last one.
            if (separator)
                writer.Comma(true).NewLine(1);

            writer.Write(field.Name, false);
            writer.Write(' ', width - field.Name.Length);
            writer.Space(true).Write("=", false).Space(true);
            ConfigContextExtensions.WriteNode(writer, value, field.ResolvedType, opts);
            separator = true;
        }

        writer.Unindent(1).EnsureNewLine().CloseParenthesis();
    }
    /// <summary>
    /// Returns the length of the positional form, or -1 when it should not be used. Here size is
    /// the running total up to the last non-default field, and named counts "name=value" for
    /// non-default fields only. For example, a default field of size 3 followed by a changed field
    /// "b" of size 2 gives size 5 and named 4, so the result is -1. A negative field size or a
    /// total above 50 also gives -1.
    /// </summary>
    protected override int ComputedSize
    {
        get
        {
            if (this.table == null)
                return 0;

            int size = 0;
            int total = 0;
            int named = 0;
            for (int i = 0; i < this.actualType.InheritedFieldCount; i++)
            {
                VariableDeclaration @field = this.actualType.GetFieldAt(i);
                ConfigValue value = this.Find(@field.Name, null);
                ConfigValue initial = @field.Initializer == null ? null : @field.Initializer.Evaluate(null, null);
                int fieldSize;
                if (value == null || initial != null && value.Equals(initial))
                {
                    if (initial != null)
                    {
                        fieldSize = initial.Size;
                        if (fieldSize < 0)
                            return -1;

                        total += fieldSize;
                    }
                }
                else
                {
                    fieldSize = value.Size;
                    if (fieldSize < 0)
                        return -1;

                    named += fieldSize + @field.Name.Length + 1;
                    total += fieldSize;
                    size = total;
                }
            }

            if (size > named)
                return -1;

            if (size <= 50)
                return size;

            return -1;
        }
    }
    /// <summary>
    /// Equal when both expose the same fields node, or when both have the same field count and
    /// every field of this value looks up to an equal value in the other.
    /// </summary>
    protected override bool EqualsValue(ConfigValue that)
    {
        IStringNode other = that.Fields;
        if (ReferenceEquals(this.Fields, other))
            return true;

        if (this.Fields == null || other == null)
            return false;

        if (this.table.Count != other.Count)
            return false;

        foreach (string name in this.table.Keys)
            if (!ConfigLookup.Lookup(this, name, null).Equals(ConfigLookup.Lookup(other, name, null)))
                return false;

        return true;
    }
    /// <summary>
    /// The configurator, if any, is applied before fields are checked. For each non-extern field
    /// known to the type, lookup failures become field errors. Otherwise the field is pushed on the
    /// collector, its condition is checked and the value serialises its own content.
    /// </summary>
    protected override void SerializeContent(ErrorCollector collector)
    {
        if (this.table == null)
            return;

        IResolverFactory configurator = this.actualType.Configurator;
        if (configurator != null)
            configurator.Apply(this, collector);

        foreach (string name in this.table.Keys)
        {
            VariableDeclaration field = this.actualType.FindField(name, true);
            if (field == null || field.IsExtern)
                continue;

            ConfigValue value;
            try
            {
                value = ConfigLookup.Lookup(this.table, name, null);
            }
            catch (ConfigException e)
            {
                collector.AddFieldError(name, ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Error), null);
                continue;
            }

            collector.PushField(name, value);
            try
            {
                bool valid;
                try
                {
                    valid = field.CheckCondition(value, null);
                }
                catch (ConfigException e)
                {
                    collector.Add(ConfigMessageFactory.Create(e.Message, ConfigMessageKind.Error));
                    // This continue runs inside the outer try, so the finally still calls PopField
                    // to match the PushField.
                    continue;
                }

                if (!valid)
                    collector.Add(CompileErrors.ConstraintFailed(field.Value, value, false));

                value.SerializeTo(collector);
            }
            finally
            {
                collector.PopField();
            }
        }
    }
    /// <summary>
    /// Falls back to the root object type when no declared type was given.
    /// </summary>
    private ClassType DeclaredType
    {
        get
        {
            if (this.declaredType == null)
                return ClassType.ObjectType;

            return this.declaredType;
        }
    }
    internal ClassConfigValue(ClassType declaredType = null)
    {
        this.declaredType = declaredType;
    }
    /// <summary>
    /// Returns a field's value, or null when it equals what its initializer produces. A failed
    /// lookup or initializer counts as EmptyValue. A field with no initializer is therefore
    /// returned as is, never treated as default.
    /// </summary>
    private ConfigValue GetNonDefaultValue(int index)
    {
        VariableDeclaration field = this.actualType.GetFieldAt(index);
        ConfigValue value;
        try
        {
            value = ConfigLookup.Lookup(this, field.Name, null);
        }
        catch (ConfigException)
        {
            value = ConfigValue.EmptyValue;
        }

        if (field.Initializer != null)
        {
            ConfigValue initial;
            try
            {
                initial = field.Initializer.Evaluate(null, null);
            }
            catch (ConfigException)
            {
                initial = ConfigValue.EmptyValue;
            }

            if (initial.Equals(value))
                return null;
        }

        return value;
    }
    /// <summary>
    /// Returns one past the index of the last non-default field, not the number of such fields. For
    /// example, with three fields where only the second differs from its initializer, the result is
    /// 2.
    /// </summary>
    private int CountSignificantFields()
    {
        int count = 0;
        for (int i = 0; i < this.actualType.InheritedFieldCount; i++)
            if (this.GetNonDefaultValue(i) != null)
                count = i + 1;

        return count;
    }
    /// <summary>
    /// Applies only when an expected type is known and only the first field is significant. If that
    /// field's value is itself a class value, its own short form is tried first, recursing down the
    /// chain; otherwise the value is written directly.
    /// </summary>
    private bool TryWriteShortForm(CodeWriter writer, ScopedSettings opts, ConfigType scope, ConfigType type, int significant)
    {
        if (scope == null || significant != 1)
            return false;

        VariableDeclaration first = this.actualType.GetFieldAt(0);
        ConfigValue value;
        try
        {
            value = this.Find(first.Name, null);
        }
        catch (ConfigException)
        {
            value = ConfigValue.EmptyValue;
        }

        if (value != null && scope.AcceptsShortForm(value, type))
        {
            ClassConfigValue nested = value as ClassConfigValue;
            if (nested != null && nested.TryWriteShortForm(writer, opts, scope, type, nested.CountSignificantFields()))
                return true;

            writer.Write(value, opts);
            return true;
        }

        return false;
    }
    /// <summary>
    /// Writes fields from start up to the last non-default one. Trailing defaults are dropped, but
    /// defaults in the middle are still written so positions stay right. For example, with fields
    /// a, b and c where only a changed, only a is written.
    /// </summary>
    private void WriteArguments(CodeWriter writer, ScopedSettings opts, bool skipFirst, bool colon)
    {
        int start = skipFirst ? 1 : 0;
        int end = this.actualType.InheritedFieldCount;
        for (; end > start; end--)
            if (this.GetNonDefaultValue(end - 1) != null)
                break;

        for (int i = start; i < end; i++)
        {
            VariableDeclaration field = this.actualType.GetFieldAt(i);
            ConfigValue value;
            try
            {
                value = ConfigLookup.Lookup(this, field.Name, null);
            }
            catch (ConfigException)
            {
                value = ConfigValue.EmptyValue;
            }

            // The colon after a written type name appears once, before the first argument only.
            if (colon)
            {
                writer.Write(":", false).Space(true);
                colon = false;
            }

            if (i > start)
                writer.Comma(true).Space(true);

            // Each argument is written with its field's type as the expected type, and Pop then
            // restores the settings for the next field.
            opts.ResetScope();
            ConfigContextExtensions.SetExpectedType(opts, field.ResolvedType);
            writer.Write(value, opts);
            opts.Pop();
        }
    }
    /// <summary>
    /// True only when at least two leading fields are significant, the first field's type is a
    /// non-leaf class type and its current value is non-null; a lookup failure gives false.
    /// </summary>
    private bool HasNestedFirstField(int significant)
    {
        if (significant < 2)
            return false;

        ConfigType type = this.actualType.GetFieldAt(0).ResolvedType;
        if (!type.IsClass)
            return false;

        if (type.IsLeaf)
            return false;

        ConfigValue value;
        try
        {
            value = this.GetChild(this.actualType.GetFieldAt(0).Name, false);
        }
        catch (ConfigException)
        {
            return false;
        }

        if (value.IsNull)
            return false;

        return true;
    }
    public static readonly LogChannel Logger = LogFactory.GetChannel("Tinman.Core.Config.ConfigValue_Class");
}
