using System;

/// <summary>
/// Provides the ability to build <see cref="EnumType"/> instances.
/// </summary>
internal sealed partial class EnumBuilder
{
    private bool _bitmapped;
    private readonly IIndexedList<EnumMember> _strings;
    private readonly TinmanModule _module;
    private readonly string _name;
    private int _defaultIndex;
    /// <summary>
    /// Builds the new <see cref="EnumType"/> instance.
    /// </summary>
    /// <returns>A new <see cref="EnumType"/>.</returns>
    public EnumType Build()
    {
        // The members are copied to an array, so changes to the builder after Build do not reach
        // the type.
        EnumType type = new EnumType(this._name, this._strings.ToArray(), this._defaultIndex, this._bitmapped)
        {
            Origin = this._module
        };

        // Build registers a new type on every call.
        ConfigType.Register(type);

        return type;
    }
    /// <summary>
    /// Enables bitmapping for the built <see cref="EnumType"/> instance.
    /// </summary>
    /// <returns>The current instance so that you may chain method calls.</returns>
    public EnumBuilder AsFlags()
    {
        this._bitmapped = true;
        return this;
    }
    /// <summary>
    /// Adds a new state to the built <see cref="EnumType"/> and makes it the default.
    /// </summary>
    /// <param name="name">The string name the state should be referred to as.</param>
    /// <param name="displayName">The name configurations should use to refer to the state.</param>
    /// <returns>The current instance so that you may chain method calls.</returns>
    public EnumBuilder AddMember(string name, string displayName = null)
    {
        EnumMember @new = new EnumMember(name, displayName);
        if (!this._strings.Contains(@new))
            this._strings.Add(@new);

        this._defaultIndex = this._strings.IndexOf(@new);
        return this;
    }
    /// <summary>
    /// Gets whether a state is already registered with the <see cref="EnumType"/>.
    /// </summary>
    /// <param name="name">The name of the state to check the presence of.</param>
    /// <returns><see langword="true"/> if the state is defined; <see langword="false"/> otherwise.</returns>
    public bool HasMember(string name)
    {
        if (name == null)
            return false;

        return this._strings.Contains(new EnumMember(name, null));
    }
    /// <summary>
    /// Adds a new state to the built <see cref="EnumType"/>.
    /// </summary>
    /// <param name="name">The string name the state should be referred to as.</param>
    /// <param name="displayName">The name configurations should use to refer to the state.</param>
    /// <returns>The current instance so that you may chain method calls.</returns>
    public EnumBuilder EnsureMember(string name, string displayName = null)
    {
        EnumMember @new = new EnumMember(name, displayName);
        if (!this._strings.Contains(@new))
            this._strings.Add(@new);

        return this;
    }
    /// <summary>
    /// Sorts the states by name, optionally moving the default state to the front.
    /// </summary>
    /// <param name="first">Whether the default state should be placed first.</param>
    /// <returns>The current instance so that you may chain method calls.</returns>
    public EnumBuilder SetDefault(bool first = false)
    {
        EnumMember member = first ? this._strings.RemoveAt(this._defaultIndex) : this._strings.GetAt(this._defaultIndex);
        // -1 here is passed as the end bound of the sort.
        DefaultComparers<EnumMember>.Sort(this._strings, 0, -1);

        if (first)
        {
            this._strings.Add(member);
            for (int i = this._strings.IndexOf(member); i > 0; i--)
                this._strings.SetAt(i, this._strings.GetAt(i - 1));
            this._strings.SetAt(0, member);
            this._defaultIndex = 0;
        }
        else
            this._defaultIndex = this._strings.IndexOf(member);

        return this;
    }
    internal EnumBuilder(string name, TinmanModule module)
    {
        this._name = name;
        this._module = module;
        // Uses the member equality comparer, so Contains and IndexOf match by Name.
        this._strings = new ArrayList<EnumMember>(new Equality<EnumMember>(DefaultEquality<EnumMember>.Instance), 12);
    }
}
