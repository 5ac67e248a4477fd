/*
 * Represents an array-typed configuration value whose elements live in a ConfigList created for
 * arrayType.Element. A null elements list is the null state, which IsNull reports and the other
 * members guard against. Version adds the array's own changeCount to every element's Version, so
 * an edit inside any element also moves the array's version and invalidates the size and
 * validation caches kept in ConfigValue. AsString, ComputedSize and WriteTo walk the elements in
 * order, and ClearState and SerializeContent pass down to each element.
 */
using System;

internal sealed class ConfigArray : ConfigValue
{
	private ConfigList elements;
	private readonly ConfigArrayType arrayType;
	private int changeCount;
	public override bool AsBool
	{
		// An array counts as true whenever it is non-null, even when it has zero elements.
		get { return !IsNull; }
		set { throw ConfigException.NoConversion("ConfigValue_Array.Bool", ConfigType.BoolType, ValueType); }
	}
	public override ConfigList Elements
	{
		get
		{
			if (elements == null)
			{
				throw ConfigException.NullValue("ConfigValue_Array.Elements");
			}
			return elements;
		}
	}
	public override bool IsNull
	{
		get { return elements == null; }
	}
	public override string AsString
	{
		get
		{
			if (IsNull)
			{
				return null;
			}
			var builder = new CharArrayBuilder(32);
			for (int i = 0; i < elements.Count; i++)
			{
				if (i > 0)
				{
					builder.Append(", ");
				}
				// Element strings are joined with a two-character separator, so elements whose
				// strings are a and b give "a, b". ComputedSize counts the same separator.
				builder.Append(elements.GetAt(i).AsString);
			}
			return builder.ToString();
		}
		set { throw ConfigException.NoConversion("ConfigValue_Array.Str", ConfigType.StringType, ValueType); }
	}
	public override ConfigType ValueType
	{
		get { return arrayType; }
	}
	public override int Version
	{
		get
		{
			int total = changeCount;
			if (elements != null)
			{
				for (int i = 0; i < elements.Count; i++)
				{
					total += elements.GetAt(i).Version;
				}
			}
			return total;
		}
	}
	public override ConfigValue InitializeAs(ConfigType type)
	{
		// The requested type must be the array type itself or a supertype of it, otherwise
		// NotAssignable is thrown before any state changes.
		if (type != null && !arrayType.IsSameOrSubtype(type))
		{
			throw ConfigException.NotAssignable("ConfigValue_Array.New", arrayType, type);
		}
		AssertMutable("ConfigValue_Array.New");
		// Reset runs before a fresh empty list replaces elements, so a previously null array
		// becomes an empty, non-null one.
		Reset();
		elements = new ConfigList(arrayType.Element);
		return this;
	}
	public override ConfigValue CopyFrom(ConfigValue source)
	{
		AssertMutable("ConfigValue_Array.Set");
		if (source.IsNull)
		{
			elements = null;
		}
		else
		{
			// An existing list is cleared and reused. Each source element is copied into the value
			// returned by AddNew rather than stored itself.
			if (elements == null)
			{
				elements = new ConfigList(arrayType.Element);
			}
			else
			{
				elements.Clear();
			}
			for (int i = 0; i < source.Elements.Count; i++)
			{
				elements.AddNew().CopyFrom(source.Elements.GetAt(i));
			}
		}
		// changeCount is bumped before base.CopyFrom, so the base records its state version from
		// the already-updated Version.
		changeCount++;
		return base.CopyFrom(source);
	}
	public override void ClearState()
	{
		base.ClearState();
		if (elements == null)
		{
			return;
		}
		// Clearing recurses, so the cached validation state of every element is dropped as well.
		for (int i = 0; i < elements.Count; i++)
		{
			elements.GetAt(i).ClearState();
		}
	}
	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{
		if (elements == null)
		{
			writer.Write("null", false);
			return;
		}
		ConfigType expected = ConfigContextExtensions.GetExpectedType(settings);
		// With an expected type and exactly one element, the element is written bare without
		// brackets if the expected type accepts it. The exception is when the expected type is
		// composite and the element's type is a value enum.
		if (expected != null && elements.Count == 1)
		{
			ConfigValue single = elements.GetAt(0);
			if (!expected.IsComposite || !single.ValueType.IsValueEnum)
			{
				if (expected.Accepts(single, null))
				{
					writer.Write(single, settings);
					return;
				}
			}
		}
		writer.OpenBracket().Indent(1);
		// ResetScope here is paired with Pop after the loop. Each element gets the element type as
		// its expected type, set again before every write.
		settings.ResetScope();
		for (int i = 0; i < elements.Count; i++)
		{
			if (i > 0)
			{
				writer.Separator(true).NewLine(true);
			}
			ConfigContextExtensions.SetExpectedType(settings, arrayType.Element);
			writer.Write(elements.GetAt(i), settings);
		}
		settings.Pop();
		writer.Outdent(1).CloseBracket();
	}
	protected override int ComputedSize
	{
		get
		{
			// Size is the sum of element sizes plus 2 per separator: sizes 1, 4 and 5 give
			// 1+2+4+2+5 = 14. Any element reporting a negative size makes the whole result -1.
			int total = 0;
			if (elements == null)
			{
				return total;
			}
			for (int i = 0; i < elements.Count; i++)
			{
				if (i > 0)
				{
					total += 2;
				}
				int size;
				if ((size = elements.GetAt(i).Size) < 0)
				{
					return -1;
				}
				total += size;
			}
			return total;
		}
	}
	protected override bool EqualsValue(ConfigValue other)
	{
		// Only composite values are compared, element by element and in order, using Equals.
		// Differing counts are unequal.
		if (other == null || !other.ValueType.IsComposite)
		{
			return false;
		}
		ConfigList otherElements = other.Elements;
		if (elements.Count != otherElements.Count)
		{
			return false;
		}
		for (int i = 0; i < elements.Count; i++)
		{
			if (!elements.GetAt(i).Equals(otherElements.GetAt(i)))
			{
				return false;
			}
		}
		return true;
	}
	protected override void SerializeContent(ErrorCollector errors)
	{
		// The array type is validated even when the value is null; elements are then reported
		// under their index.
		arrayType.Validate(errors);
		if (elements == null)
		{
			return;
		}
		for (int i = 0; i < elements.Count; i++)
		{
			errors.Add(i, elements.GetAt(i));
		}
	}
	internal ConfigArray(ConfigArrayType type)
	{
		arrayType = type;
	}
}
