/*
 * Forms the abstract base for configuration values. Subclasses supply the type, formatting, size
 * and equality, while this class offers conversion properties that throw by default, factories,
 * named field accessors and two caches keyed on Version. Size recomputes ComputedSize only when
 * Version differs from the version it was cached at, and SerializeTo does the same for validation
 * state. Reset bumps the version, which invalidates both caches. Shared values are created in the
 * static constructor, and AssertMutable refuses to change the ones compared in IsSingleton.
 */
using System;

internal abstract class ConfigValue : ConfigBase, CodeNode, IEquatable<ConfigValue>, IDescribable, ExpressionNode
{
	[Singleton]
	public static readonly ConfigValue FalseValue;
	[Singleton]
	public static readonly ConfigValue EmptyValue;
	[Singleton]
	public static readonly ConfigValue NaNValue;
	[Singleton]
	public static readonly ConfigValue NullValue;
	[Singleton]
	public static readonly ConfigValue OneValue;
	[Singleton]
	public static readonly ConfigValue TrueValue;
	[Singleton]
	public static readonly ConfigValue ZeroValue;
	/// <summary>
	/// cachedSizeVersion and stateVersion record the Version at which cachedSize and state were
	/// computed.
	/// </summary>
	private int cachedSize;
	private int cachedSizeVersion;
	private ConfigState state;
	private bool stateValid;
	private int stateVersion;
	/// <summary>
	/// Origin carries the expression the value came from. Location reads it, CopyFrom copies it and
	/// Reset clears it.
	/// </summary>
	internal ConfigExpression Origin;
	private int version;

	public abstract ConfigType ValueType { get; }
	public abstract void WriteTo(CodeWriter writer, ScopedSettings settings);
	protected abstract int ComputedSize { get; }
	protected abstract bool EqualsValue(ConfigValue other);

	public virtual bool AsBool
	{
		get { throw ConfigException.NoConversion("ConfigValue.Bool", ValueType, ConfigType.BoolType); }
		set { throw ConfigException.NoConversion("ConfigValue.Bool", ConfigType.BoolType, ValueType); }
	}
	public bool IsConfigurable
	{
		get
		{
			// A value is configurable only if its type is a class type and either the value is
			// null or the class has a configurator.
			ClassType classType = ValueType.AsClassType();
			if (classType == null)
			{
				return false;
			}
			return IsNull || classType.Configurator != null;
		}
	}
	public virtual ConfigList Elements
	{
		get { throw ConfigException.NotArrayType("ConfigValue.Elements", ValueType); }
	}
	public ConfigExpression OriginInfo
	{
		get { return Origin; }
	}
	public virtual IStringNode Fields
	{
		get { throw ConfigException.NotClassType("ConfigValue.Fields", ValueType); }
	}
	public bool IsSingleton
	{
		get
		{
			return ReferenceEquals(this, FalseValue)
				|| ReferenceEquals(this, EmptyValue)
				|| ReferenceEquals(this, NullValue)
				|| ReferenceEquals(this, OneValue)
				|| ReferenceEquals(this, TrueValue)
				|| ReferenceEquals(this, ZeroValue);
		}
	}
	public virtual bool IsContainer
	{
		get { return false; }
	}
	public virtual bool IsNull
	{
		get { return false; }
	}
	public virtual double AsNumber
	{
		get { throw ConfigException.NoConversion("ConfigValue.Num", ValueType, ConfigType.NumberType); }
		set { throw ConfigException.NoConversion("ConfigValue.Num", ConfigType.NumberType, ValueType); }
	}
	public virtual FilePath AsPath
	{
		get { throw ConfigException.NoConversion("ConfigValue.Path", ValueType, ConfigType.PathType); }
		set { throw ConfigException.NoConversion("ConfigValue.Path", ConfigType.PathType, ValueType); }
	}
	public Point Location
	{
		get { return Origin == null ? Point.Unknown : Origin.Location; }
	}
	public virtual string AsString
	{
		get { throw ConfigException.NoConversion("ConfigValue.Str", ValueType, ConfigType.StringType); }
		set { throw ConfigException.NoConversion("ConfigValue.Str", ConfigType.StringType, ValueType); }
	}
	public int Size
	{
		get
		{
			int current = Version;
			// The size is recomputed only when Version has moved since the last computation.
			if (cachedSizeVersion != current)
			{
				try
				{
					cachedSize = ComputedSize;
				}
				catch (ConfigException)
				{
					// A ConfigException from ComputedSize is not rethrown. Instead a fixed
					// fallback is cached and stamped with the current version, like a normal
					// result.
					cachedSize = 123456;
				}
				cachedSizeVersion = current;
			}
			return cachedSize;
		}
	}
	public virtual int Version
	{
		get { return version; }
	}

	[Factory]
	public static ConfigValue NewBool(bool value)
	{
		// Each factory creates a value from its type and then sets it through the conversion
		// setter. A ConfigException there is reported as impossible, and null is returned instead
		// of throwing.
		ConfigValue result = ConfigType.BoolType.CreateValue();
		try
		{
			result.AsBool = value;
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.New", ex);
			return null;
		}
		return result;
	}
	[Factory]
	public static ConfigValue NewNumber(double number)
	{
		ConfigValue result = ConfigType.NumberType.CreateValue();
		try
		{
			result.AsNumber = number;
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.New", ex);
			return null;
		}
		return result;
	}
	[Factory]
	public static ConfigValue NewPath(FilePath path)
	{
		ConfigValue result = ConfigType.PathType.CreateValue();
		try
		{
			result.AsPath = path;
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.New", ex);
			return null;
		}
		return result;
	}
	[Factory]
	public static ConfigValue NewString(string text)
	{
		ConfigValue result = ConfigType.StringType.CreateValue();
		try
		{
			result.AsString = text;
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.New", ex);
			return null;
		}
		return result;
	}
	[Factory]
	public static ConfigValue NewPathArray(FilePath[] paths)
	{
		// A null array maps to the shared NullValue, while an empty array yields a non-null array
		// with zero elements.
		if (paths == null)
		{
			return NullValue;
		}
		ConfigValue result;
		try
		{
			// NewInstance initializes the created array so that Elements is non-null before the
			// paths are appended.
			result = ConfigType.PathType.ArrayOf().CreateValue().NewInstance();
			foreach (FilePath path in paths)
			{
				result.Elements.AddNew().AsPath = path;
			}
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.NewArray", ex);
			return null;
		}
		return result;
	}
	[Hook]
	public virtual ConfigValue Resolve(object context)
	{
		return this;
	}
	[Hook]
	public virtual object GetElement(int index)
	{
		return null;
	}
	[Configure]
	public IFactory Configure()
	{
		// The type check comes first, so a value of a non-class type throws even when null. A null
		// class value returns null without needing a configurator.
		ClassType classType = ValueType.AsClassType();
		if (classType == null)
		{
			throw ConfigException.NotClassType("ConfigValue.Configure", ValueType);
		}
		if (IsNull)
		{
			return null;
		}
		IResolverFactory configurator = classType.Configurator;
		if (configurator == null)
		{
			throw ConfigException.NoConfigurator("ConfigValue.Configure", ValueType);
		}
		return configurator.BuildConfig(this);
	}
	public bool Equals(ConfigValue other)
	{
		if (other == null)
		{
			return false;
		}
		// Two nulls are equal, and a null never equals a non-null, regardless of type.
		if (IsNull || other.IsNull)
		{
			return IsNull && other.IsNull;
		}
		try
		{
			// The comparison is run by the side whose type is the supertype: when this type is a
			// subtype of the other's, other.EqualsValue(this) is called. Unrelated types are
			// unequal.
			if (ValueType.IsSameOrSubtype(other.ValueType))
			{
				return other.EqualsValue(this);
			}
			if (other.ValueType.IsSameOrSubtype(ValueType))
			{
				return EqualsValue(other);
			}
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.Equals", ex);
			return false;
		}
		return false;
	}
	public ConfigValue GetChild(string name, bool required = false)
	{
		ConfigValue child = ConfigLookup.Lookup(Fields, name, null);
		// With required set, a null child throws NullValue instead of being returned.
		if (required)
		{
			child.RequireNonNull();
		}
		return child;
	}
	public bool GetBool(string name)
	{
		return ConfigLookup.Lookup(Fields, name, null).AsBool;
	}
	public double GetNumber(string name)
	{
		return ConfigLookup.Lookup(Fields, name, null).AsNumber;
	}
	public int GetInt(string name)
	{
		// The number is truncated toward zero through long before narrowing, so 3.9 gives 3 and
		// -2.7 gives -2.
		return (int)(long)ConfigLookup.Lookup(Fields, name, null).AsNumber;
	}
	public FilePath GetPath(string name, bool required = false)
	{
		ConfigValue child = ConfigLookup.Lookup(Fields, name, null);
		if (required)
		{
			child.RequireNonNull();
		}
		return child.AsPath;
	}
	public string GetString(string name, bool required = false)
	{
		ConfigValue child = ConfigLookup.Lookup(Fields, name, null);
		if (required)
		{
			child.RequireNonNull();
		}
		return child.AsString;
	}
	public ConfigValue NewInstance()
	{
		try
		{
			return InitializeAs(null);
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigValue.New", ex);
			return null;
		}
	}
	public virtual ConfigValue InitializeAs(ConfigType type)
	{
		// Base initialization only checks that the requested type is the same as, or a subtype of,
		// this value's type, and that this value is not a guarded singleton.
		if (type != null && !type.IsSameOrSubtype(ValueType))
		{
			throw ConfigException.NotAssignable("ConfigValue.New", type, ValueType);
		}
		AssertMutable("ConfigValue.New");
		return this;
	}
	public ConfigValue RequireNonNull()
	{
		if (IsNull)
		{
			throw ConfigException.NullValue("ConfigValue.NotNull");
		}
		return this;
	}
	public virtual ConfigValue CopyFrom(ConfigValue source)
	{
		AssertMutable("ConfigValue.Set");
		state = source.state;
		stateValid = source.stateValid;
		// stateVersion takes this value's Version after the subclass has applied its changes,
		// because subclasses call the base last. That way the copied state counts as current.
		stateVersion = Version;
		Origin = source.Origin;
		return this;
	}
	public ConfigValue SetChild(string name, ConfigValue value)
	{
		ConfigLookup.Lookup(Fields, name, null).CopyFrom(value);
		return this;
	}
	public ConfigValue SetConfigured(string name, IFactory factory)
	{
		// A null factory stores NullValue's content; otherwise the factory's config is copied into
		// the field.
		ConfigLookup.Lookup(Fields, name, null).CopyFrom(factory == null ? NullValue : factory.ToConfig());
		return this;
	}
	public ConfigValue SetBool(string name, bool value)
	{
		ConfigLookup.Lookup(Fields, name, null).AsBool = value;
		return this;
	}
	public ConfigValue SetLong(string name, long number)
	{
		ConfigLookup.Lookup(Fields, name, null).AsNumber = number;
		return this;
	}
	public ConfigValue SetFloat(string name, float number)
	{
		// The float is formatted with round-trip single precision and parsed back, so 0.1f is
		// stored as 0.1 rather than its widened double 0.10000000149011612. If parsing fails, the
		// widened float is stored.
		string text = TextBuilder.FormatDouble(number, NumberStyle.RoundTrip | NumberStyle.SinglePrecision);
		ConfigLookup.Lookup(Fields, name, null).AsNumber = NumberParser.ParseDoubleOrDefault(text, number);
		return this;
	}
	public ConfigValue SetNumber(string name, double number)
	{
		ConfigLookup.Lookup(Fields, name, null).AsNumber = number;
		return this;
	}
	public ConfigValue SetPath(string name, FilePath path)
	{
		ConfigLookup.Lookup(Fields, name, null).AsPath = path;
		return this;
	}
	public ConfigValue SetString(string name, string text)
	{
		ConfigLookup.Lookup(Fields, name, null).AsString = text;
		return this;
	}
	public override string ToString()
	{
		return SourceCodeExtensions.ToSourceCode(this, 100, "  ", FormatOptions.None);
	}
	[Hook]
	public void SerializeTo(ErrorCollector errors)
	{
		int current = Version;
		// Validation reruns only when no state is cached or Version has changed. A ConfigException
		// during validation becomes one error message in the collected state rather than escaping.
		if (!stateValid || stateVersion != current)
		{
			ErrorCollector collector = new ErrorCollector();
			try
			{
				SerializeContent(collector);
			}
			catch (ConfigException ex)
			{
				collector.Add(ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Error));
			}
			state = collector.State;
			stateValid = true;
			stateVersion = current;
		}
		errors.Add(state);
	}
	public virtual void ClearState()
	{
		// Only the validation cache is dropped; the version and the size cache stay as they are.
		stateValid = false;
		state = default(ConfigState);
	}
	protected ConfigValue()
	{
		// cachedSizeVersion starts at -1, so the first Size call with a non-negative Version
		// computes.
		state = ConfigState.Unknown;
		cachedSizeVersion = -1;
	}
	[Hook]
	protected virtual void SerializeContent(ErrorCollector errors)
	{
	}
	protected void AssertMutable(string context)
	{
		if (IsSingleton)
		{
			throw ConfigException.ImmutableValue(context);
		}
	}
	internal static double BoolToNumber(bool value)
	{
		return value ? 1 : 0;
	}
	internal static string BoolToString(bool value)
	{
		return value ? "true" : "false";
	}
	internal static bool NumberToBool(double number)
	{
		return number != 0d;
	}
	internal static string NumberToString(double number)
	{
		return TextBuilder.FormatDouble(number, NumberStyle.RoundTrip);
	}
	internal static string PathToString(FilePath path)
	{
		return path == null ? null : path.ToString();
	}
	internal static bool StringToBool(string text)
	{
		// Only the exact lowercase spellings are accepted, so "True", "1" or null throw
		// StringConversionFailed.
		if (text == "true")
		{
			return true;
		}
		if (text == "false")
		{
			return false;
		}
		throw ConfigException.StringConversionFailed("ConfigValue.ConvertStrToBool", ConfigType.BoolType, text);
	}
	internal static double StringToNumber(string text)
	{
		try
		{
			// A strict parse is tried first. On ParseException a fallback parse with NaN as its
			// default is tried, and a NaN result is treated as failure and throws.
			return NumberParser.ParseDouble(text);
		}
		catch (ParseException)
		{
			double fallback = NumberParser.ParseDoubleOrDefault(text, MathUtil.NaN);
			if (!MathUtil.IsNaN(fallback))
			{
				return fallback;
			}
		}
		throw ConfigException.StringConversionFailed("ConfigValue.ConvertStrToNum", ConfigType.NumberType, text);
	}
	internal static FilePath StringToPath(string text)
	{
		// A null string converts to a null path. A non-null string that FilePath.Parse turns into
		// null throws.
		if (text == null)
		{
			return null;
		}
		FilePath path = FilePath.Parse(text);
		if (path != null)
		{
			return path;
		}
		throw ConfigException.StringConversionFailed("ConfigValue.ConvertStrToPath", ConfigType.PathType, text);
	}
	internal void Reset()
	{
		// Reset bumps the version so both caches go stale, forgets the cached state and Origin,
		// and then calls the Resolve hook with a null context.
		version++;
		state = ConfigState.Unknown;
		stateValid = false;
		Origin = null;
		Resolve(null);
	}
	static ConfigValue()
	{
		// NullValue is built as a ClassConfigValue with a null argument, and the numeric
		// singletons are NumberConfigValue instances.
		FalseValue = new ConfigBoolean(false);
		EmptyValue = new InvalidConfigValue();
		NaNValue = new NumberConfigValue(MathUtil.NaN);
		NullValue = new ClassConfigValue(null);
		OneValue = new NumberConfigValue(1d);
		TrueValue = new ConfigBoolean(true);
		ZeroValue = new NumberConfigValue(0d);
	}
}
