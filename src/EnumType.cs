/*
 * Describes an enum type as a fixed array of members, a default index and a flags setting. The
 * constructor claims each member by setting its Owner, and CreateValue hands out values positioned
 * at the default member. Values of the type count as strings for assignment and may also convert
 * to boolean.
 */
using System;

internal sealed class EnumType : ConfigType
{
    public override bool IsReference => false;
    public override bool IsValueEnum => true;
    public int MemberCount => this._strings.Length;
    public override string TypeName => this._name;
    /// <summary>
    /// An enum counts as closed unless it was built as flags.
    /// </summary>
    public bool IsClosed => !this._bitmapped;
    [Factory]
    public static EnumBuilder Create(string name, TinmanModule module)
    {
        return new EnumBuilder(name, module);
    }
    [Factory]
    public static EnumType FromType(ConfigType type)
    {
        return type?.AsEnum();
    }
    public override EnumType AsEnum()
    {
        return this;
    }
    /// <summary>
    /// Indexes the member array directly, so an out-of-range index throws.
    /// </summary>
    public EnumMember GetMember(int index)
    {
        return this._strings[index];
    }
    /// <summary>
    /// With the flag set to true, values are matched against descriptions, otherwise against names;
    /// null or no match returns -1.
    /// </summary>
    public int IndexOf(string value, bool name = false)
    {
        if (value == null)
            return -1;

        for (int i = 0; i < this._strings.Length; ++i)
            if (StringUtil.AreEqual(name ? this._strings[i].Description : this._strings[i].Name, value))
                return i;

        return -1;
    }
    public override bool IsSameOrSubtype(ConfigType type)
    {
        return this.Equals(type) || type.IsString;
    }
    public override bool IsConvertibleTo(ConfigType type, bool treatStringParseAsAlwaysAllowed = false)
    {
        if (this.IsSameOrSubtype(type))
            return true;

        if (type.IsBoolean)
            return true;

        if (type.IsString)
            return true;

        return false;
    }
    public override ConfigValue CreateValue()
    {
        return new EnumConfigValue(this, this._defaultIndex);
    }

    public override void WriteTo(CodeWriter writer, ScopedSettings opts)
    {
        NameNormalizer normalizer = ConfigContextExtensions.GetScript(opts);

        writer.Write(this.GetShortName(normalizer == null ? null : normalizer.usings, null), false);
    }

    internal EnumType(string name, EnumMember[] strings, int defaultIndex, bool bitmapped)
    {
        this._name = name;
        this._strings = strings;
        this._defaultIndex = defaultIndex;
        this._bitmapped = bitmapped;

        foreach (EnumMember @enum in strings)
            @enum.Owner = this;
    }
    /// <summary>
    /// Expressions already of this type pass unchanged. A non-constant expression of another type
    /// gets no conversion, and only constants fall through to the base rules.
    /// </summary>
    internal override ConfigExpression MatchConversion(ConfigExpression expression, bool strict, TypeVisitSet visited)
    {
        if (expression.ResultType.IsSameOrSubtype(this))
            return expression;

        if (!expression.IsConstant)
            return null;

        return base.MatchConversion(expression, strict, visited);
    }
    private readonly bool _bitmapped;
    private readonly int _defaultIndex;
    private readonly EnumMember[] _strings;
    private readonly string _name;
}
