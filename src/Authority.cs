/*
 * Represents a naming authority as a serializable value that is compared and hashed by its code
 * string. The constructor and Create both pass the name through StringUtil.kof, and Create returns
 * the shared Epsg instance when the resulting code matches its code, so that value is reused.
 * Encode writes the code, and Decode reads it back into an instance made by the parameterless
 * constructor, whose code stays null until Decode runs.
 */
using System;

[Singleton]
internal sealed class Authority : SerializableBase, IEquatable<Authority>
{
	public static readonly ReadContext AuthorityDescriptor = new ComponentFormatOf<Authority>("GeoAuthority", 44);

	public static readonly Authority Epsg = new Authority("EPSG");

	private string code;

	public string Code => code;

	public Authority(string name)
		: base(AuthorityDescriptor)
	{
		code = StringUtil.kof(name);
	}

	public static Authority Create(string name)
	{
		string text = StringUtil.kof(name);
		if (Epsg.code.Equals(text))
		{
			return Epsg;
		}
		return new Authority(text);
	}

	public override ISerializable Decode(int version, BinaryStream2 stream)
	{
		code = stream.ReadString();
		return this;
	}

	public bool Equals(Authority other)
	{
		if (other == null)
		{
			return false;
		}
		if (other == this)
		{
			return true;
		}
		return code.Equals(other.code);
	}

	public override bool Equals(object other)
	{
		if (other == null)
		{
			return false;
		}
		if (other == this)
		{
			return true;
		}
		return other is Authority && Equals((Authority)other);
	}

	public override int GetHashCode()
	{
		// Hashes the same code string that Equals compares, so equal authorities get equal hash
		// codes.
		return HashCodeCombiner.CombineString(code, 0, true);
	}

	public override void Encode(int version, BinaryStream2 stream)
	{
		stream.WriteString(code);
	}

	[Constructor]
	public Authority()
		: base(AuthorityDescriptor)
	{
	}
}
