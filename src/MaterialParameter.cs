using System;

/// <summary>
/// An encoded parameter and texture combining structure used for <see cref="Material"/> parameters.
/// </summary>
internal abstract class MaterialParameter<T> : IFrameState, IEquatable<IFrameState> where T : struct
{
	private int ChannelVal;
	private readonly T _defaultValue;
	private SymbolKinds FlagsVal;
	private int _hashCode;
	private IScopeNode TextureVal;
	private T _constantVal;

	[HotPath]
	protected abstract T Canonicalize(T val);
	
	[HotPath]
	protected abstract bool Eq(T l, T r);

	[HotPath]
	protected abstract int HashValue(T val);

	/// <summary>
	/// Gets or sets which channel is sampled when reading from <see cref="Texture"/>.
	/// </summary>
	public int Mode
	{
		get => ChannelVal;
		set
		{
			if (ChannelVal < 0)
			{
				return;
			}
			var channel = MathUtil.Clamp(value, 0, 3);
			if (ChannelVal == channel) return;
			ChannelVal = channel;
			_hashCode = 0;
		}
	}
	
	/// <summary>
	/// Gets the default value.
	/// </summary>
	public T Default => _defaultValue;
	
	/// <summary>
	/// Gets or sets read flags to control <see cref="Texture"/> sampling and addressing.
	/// </summary>
	public SymbolKinds Flags
	{
		get => FlagsVal;
		set
		{
			if (FlagsVal == value) return;
			FlagsVal = value;
			_hashCode = 0;
		}
	}
	
	/// <summary>
	/// Gets or sets an image with parameters controlling sampling.
	/// </summary>
	public IScopeNode Texture
	{
		get => TextureVal;
		set
		{
			if (TextureVal == value) return;
			TextureVal = value;
			_hashCode = 0;
		}
	}
	
	/// <summary>
	/// Gets or sets parameter when not reading from <see cref="Texture"/>.
	/// </summary>
	public T Value
	{
		get => _constantVal;
		set
		{
			var @new = Canonicalize(value);
			if (Eq(_constantVal, @new)) return;
			_constantVal = @new;
			_hashCode = 0;
		}
	}
	
	/// <summary>
	/// Sets <see cref="Value"/> to <see cref="Default"/>, <see cref="Texture"/> to <c>null</c>, <see cref="Mode"/> to <c>0</c> and <see cref="Flags"/> to none.
	/// </summary>
	public void ResetToDefault()
	{
		Assign(_defaultValue);
	}
	
	/// <summary>
	/// Sets <see cref="Value"/> to <paramref name="val"/>, <see cref="Texture"/> to <c>null</c>, <see cref="Mode"/> to <c>0</c> and <see cref="Flags"/> to none.
	/// </summary>
	public void Assign(T val)
	{
		Mode = 0;
		Value = val;
		Texture = null;
		Flags = SymbolKinds.None;
	}

	public bool Equals(IFrameState other)
	{
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		if (!(other is MaterialParameter<T> parameter))
		{
			return false;
		}
		return ChannelVal == parameter.ChannelVal && FlagsVal == parameter.FlagsVal && EqualityHelper<IComparableKey>.AreEqual(TextureVal, parameter.TextureVal) && Eq(_constantVal, parameter._constantVal);
	}

	public override int GetHashCode()
	{
		if (_hashCode == 0)
		{
			_hashCode = 1442139078;
			_hashCode = HashCodeCombiner.MixInt(ChannelVal, _hashCode);
			_hashCode = HashCodeCombiner.MixInt((int)FlagsVal, _hashCode);
			_hashCode = HashCodeCombiner.CombineObject(TextureVal, _hashCode);
			_hashCode = HashCodeCombiner.CombineInt(HashValue(_constantVal), _hashCode);
		}
		return _hashCode;
	}

	public bool IsDefault(bool includeTexture = true, bool includeValue = true)
	{
		if (ChannelVal > 0)
		{
			return false;
		}
		if (FlagsVal != SymbolKinds.None)
		{
			return false;
		}
		if (includeValue && !Eq(_constantVal, _defaultValue))
		{
			return false;
		}
		if (includeTexture && TextureVal != null)
		{
			return false;
		}
		return true;
	}

	public void CopyFrom(MaterialParameter<T> other)
	{
		Mode = other.Mode;
		Flags = other.Flags;
		Texture = other.Texture;
		Value = other.Value;
	}

	internal MaterialParameter(T val, bool hasChannel)
	{
		_defaultValue = _constantVal = val;
		ChannelVal = hasChannel ? 0 : -1;
	}
}
