using System;

/// <summary>Base logic for managing <see cref="GeoObject">GeoObjects</see>.</summary>
abstract partial class GeoObject : SerializableBase, INamedItem, ISerializable, IFactory, IEquatable<INamedItem>
{
	readonly bool mIncludeString;
	int mHashCode;
	string mObjectString;
	readonly TokenKind mObjectType;

	/// <inheritdoc />
	public abstract ConfigValue ToConfigValue ();

	/// <summary>The object's string.</summary>
	public string Name {
		get { return mObjectString; }
	}

	/// <summary>The type.</summary>
	public TokenKind Type {
		get { return mObjectType; }
	}

	/// <summary>Convert a string into a type tag.</summary>
	/// <param name="theValue">The value.</param>
	/// <returns>The type tag or <c>INVALID</c> if it's an invalid value.</returns>
	[HotPath]
	public static TokenKind ParseTag (string theValue)
	{
		TokenKind type = TokenKind.INVALID;

		if (theValue == null)
			return type;

		// Only kinds whose values lie from UNKNOWN to ROUGH can be parsed, which relies on the
		// enum's order.
		for (TokenKind iTag = TokenKind.UNKNOWN; iTag <= TokenKind.ROUGH; iTag++) {
			if (theValue.Equals (GetTag (iTag))) {
				type = iTag;
				break;
			}
		}

		return type;
	}

	/// <summary>Convert a type tag into its string.</summary>
	/// <param name="theValue">The value.</param>
	/// <returns>The string representation.</returns>
	[HotPath]
	public static string GetTag (TokenKind theValue)
	{
		switch (theValue) {
		case TokenKind.INVALID:
			return "?";

		case TokenKind.VOLUME:
			return "CS";

		case TokenKind.UNKNOWN:
			return "U";

		case TokenKind.ETERNAL:
			return "E";

		case TokenKind.MUTABLE:
			return "M";

		case TokenKind.DURABLE:
			return "D";

		case TokenKind.DUROUS:
			return "DC";

		case TokenKind.COLLECTION:
			return "CO";

		case TokenKind.TRANSIENT:
			return "COM";

		case TokenKind.VOLATILE:
			return "V";

		case TokenKind.ROUGH:
			return "R";

		default:
			// An unknown kind is reported and yields null, so ParseTag never matches it.
			TinmanException.ReportUnknownItem ("GeoObject.TypeTag", "GeoObjectType", (int)theValue);
			return null;
		}
	}

	/// <inheritdoc />
	public override ISerializable Decode (int version, BinaryStream2 stream)
	{
		mObjectString = stream.ReadString ();
		// Reads past the kind and hash written by Encode to keep the stream aligned. The kind
		// stays as set by the constructor, and the hash is recomputed on demand.
		stream.ReadInt32 ();
		stream.ReadInt32 ();
		// Clears the cached hash, because the name just read may differ from the one it was
		// computed from.
		mHashCode = 0;
		return this;
	}

	/// <inheritdoc />
	public sealed override bool Equals (object other)
	{
		return Equals (other as INamedItem);
	}

	/// <summary>Type-safe equals-check.</summary>
	/// <param name="other">The other.</param>
	/// <returns>Whether they're equivalent.</returns>
	public virtual bool Equals (INamedItem other)
	{
		if (other == null)
			return false;
		if (ReferenceEquals (other, this))
			return true;
		if (other.Kind != mObjectType)
			return false;

		if (mIncludeString) {
			string otherString = other.Name;

			// Both names null counts as equal, but only one null does not. Blank names were
			// already stored as null.
			if (mObjectString != null && otherString != null) {
				if (mObjectString.Length != otherString.Length)
					return false;

				for (int i = 0; i < mObjectString.Length; i++) {
					if (StringUtil.NormalizeChar (mObjectString [i]) != StringUtil.NormalizeChar (otherString [i]))
						return false;
				}
			} else {
				if (mObjectString != null || otherString != null)
					return false;
			}
		}

		return true;
	}

	/// <summary>Gets the object's hash-code</summary>
	public sealed override int GetHashCode ()
	{
		// Zero marks "not yet computed", so a computed hash of zero is swapped for a fixed
		// non-zero value. That way it is cached instead of recomputed on every call.
		if (mHashCode == 0) {
			mHashCode = ComputeHash (0);
			if (mHashCode == 0)
				mHashCode = 1443830473; // Arbitrary.
		}

		return mHashCode;
	}

	/// <inheritdoc />
	public override void Encode (int version, BinaryStream2 stream)
	{
		stream.WriteString (mObjectString);
		stream.WriteInt32 ((int)mObjectType);
		// Writes the hash only to keep the three-field layout that Decode reads past.
		stream.WriteInt32 (GetHashCode ());
	}

	/// <inheritdoc />
	public sealed override string ToString ()
	{
		// Prefers the registry's "{namespace::id/kind}" form. Without a registered reference it
		// falls back to "{name/kind}".
		GeoObjectRef objId = GeoObjectRef.FromObject (this);

		if (objId != null)
			return TextBuilder.ConcatThree ("{", objId.ToString (), "}");

		// A null name prints as "?".
		string objStr = (Name == null) ? "?" : Name;

		return TextBuilder.CreateEncoder ("{#/#}").Append (objStr, null).AppendLast (GetTag (mObjectType), null);
	}

	/// <summary>Create an instance without any object string.</summary>
	protected GeoObject (ReadContext context, TokenKind type, bool includeString) : base (context)
	{
		mObjectType = type;
		mIncludeString = includeString;
	}

	/// <summary>Create an instance from a string.</summary>
	/// <param name="context">The serialization context.</param>
	/// <param name="type">Pre-defined type.</param>
	/// <param name="includeString">Whether to include the string on equality comparison.</param>
	/// <param name="str">String.</param>
	protected GeoObject (ReadContext context, TokenKind type, bool includeString, string str) : base (context)
	{
		// A blank name is stored as null and other names are trimmed, so surrounding whitespace
		// never affects equality or hashing.
		mObjectString = StringUtil.IsNullOrBlank (str) ? null : str.Trim ();
		mObjectType = type;
		mIncludeString = includeString;
	}

	/// <summary>The hash-code value calculated from the type and, if included, the string.</summary>
	/// <param name="hashCode">The initial hash-code.</param>
	/// <returns>The hash code.</returns>
	[HotPath]
	protected virtual int ComputeHash (int hashCode)
	{
		if (mIncludeString) {
			// Uses a case-normalised name so that names Equals treats as equal (per-character
			// NormalizeChar) also hash equally. Keep both rules in step.
			hashCode = HashCodeCombiner.CombineString (StringUtil.NormalizeCase (mObjectString), hashCode, true);

			if (hashCode == 0)
				hashCode = 1555498323; // Arbitrary.
		}

		return HashCodeCombiner.MixInt ((int)mObjectType, hashCode);
	}
}

/// <summary>Pack a namespace, an ID string and a type.</summary>
sealed partial class GeoObjectRef : SerializableBase, IEquatable<GeoObjectRef>, IComparable<GeoObjectRef>, IFactory
{
	Authority mNamespace;
	string mObjectString;
	int mHashCode;
	TokenKind mObjectType;

	/// <summary>The binder for this type.</summary>
	public static IBinder<GeoObjectRef> Repository {
		get { return GeoIdConfigurator.Factory.GetInstance (); }
	}

	/// <inheritdoc />
	public ConfigValue ToConfigValue ()
	{
		return GeoIdConfigurator.Factory.GetInstance ().idSchema.Template ().NewInstance ().SetString ("id", ToString ()).Resolve (this);
	}

	/// <summary>The namespace.</summary>
	public Authority Namespace {
		get { return mNamespace; }
	}

	/// <summary>The ID string portion.</summary>
	public string Id {
		get { return mObjectString; }
	}

	/// <summary>The type.</summary>
	public TokenKind Type {
		get { return mObjectType; }
	}

	/// <summary>Parse a string into a container with components</summary>
	/// <param name="theValue">The ID string.</param>
	/// <returns>A non-<c>null</c> object, or <c>null</c> on error.</returns>
	[Factory]
	public static GeoObjectRef Parse (string theValue)
	{
		// "<namespace>::<idstring>/<type>".

		if (theValue == null)
			return null;

		int posSep1 = theValue.IndexOf ("::");
		if (posSep1 < 0)
			return null;

		// Takes the first '/', so everything after it must be exactly a tag. A '/' before "::"
		// fails the next check.
		int posSep2 = theValue.IndexOf ("/");
		if (posSep2 < 0 || posSep2 < posSep1)
			return null;

		// The tag is not trimmed and must match exactly, so "ns::12/ M" is rejected.
		TokenKind type = GeoObject.ParseTag (theValue.Substring (posSep2 + 1));
		if (type == TokenKind.INVALID)
			return null;

		// For "ns::12/M", posSep1 is 2 and posSep2 is 6, giving Substring(4, 2), which is "12".
		string innerId = theValue.Substring (posSep1 + 2, posSep2 - posSep1 - 2); // Skip "::" and don't include '/'.
		if (StringUtil.IsNullOrBlank (innerId))
			return null;

		Authority parentId = Authority.Create (theValue.Substring (0, posSep1).Trim ());

		return new GeoObjectRef (type, innerId.Trim (), parentId);
	}

	/// <summary>Create a container with components</summary>
	/// <param name="type">The type of this object.</param>
	/// <param name="suffix">The suffix to append.</param>
	/// <param name="parentId">The namespace.</param>
	public GeoObjectRef (TokenKind type, int suffix, Authority parentId) : base (Descriptor)
	{
		mNamespace = parentId;
		mObjectString = TextBuilder.FormatLong (suffix, NumberStyle.Default);
		mObjectType = type;

		_init ();
	}

	/// <summary>Create a container with components</summary>
	/// <param name="type">The type of this object.</param>
	/// <param name="suffix">The suffix to append.</param>
	/// <param name="parentId">The namespace.</param>
	public GeoObjectRef (TokenKind type, string suffix, Authority parentId) : base (Descriptor)
	{
		mNamespace = parentId;
		mObjectString = suffix;
		mObjectType = type;

		_init ();
	}

	/// <summary>Fetch the reference of a named item.</summary>
	public static GeoObjectRef FromObject (INamedItem other)
	{
		if (other == null)
			return null;

		return GeoRegistry.Current.Locate (other);
	}

	/// <inheritdoc />
	public int CompareTo (GeoObjectRef other)
	{
		// Orders by namespace code, then kind by enum value, then id. Unlike GeoObject's name
		// comparison, the id compares as a plain string.
		int compare = StringUtil.Compare (mNamespace.Code, other.mNamespace.Code);
		if (compare != 0)
			return compare;

		if (mObjectType < other.mObjectType)
			return -1;
		if (mObjectType > other.mObjectType)
			return 1;

		return StringUtil.Compare (mObjectString, other.mObjectString);
	}

	/// <inheritdoc />
	public override ISerializable Decode (int version, BinaryStream2 stream)
	{
		mNamespace = (Authority)stream.ReadObject ();
		mObjectString = stream.ReadString ();
		mObjectType = (TokenKind)stream.ReadInt32 ();
		_init ();

		return this;
	}

	/// <inheritdoc />
	public bool Equals (GeoObjectRef other)
	{
		if (other == null)
			return false;
		if (ReferenceEquals (other, this))
			return true;

		// The id must match exactly, with case kept.
		return mObjectType == other.mObjectType && mObjectString.Equals (other.mObjectString) && mNamespace.Equals (other.mNamespace);
	}

	/// <inheritdoc />
	public override bool Equals (object other)
	{
		return Equals (other as GeoObjectRef);
	}

	/// <inheritdoc />
	public override int GetHashCode ()
	{
		return mHashCode;
	}

	/// <inheritdoc />
	public override void Encode (int version, BinaryStream2 stream)
	{
		stream.WriteObject (mNamespace);
		stream.WriteString (mObjectString);
		stream.WriteInt32 ((int)mObjectType);
	}

	/// <inheritdoc />
	public override string ToString ()
	{
		return TextBuilder.CreateFormatter ("#::#/#").AppendCode (mNamespace.Code, null).Append (mObjectString, null).AppendLast (GeoObject.GetTag (mObjectType), null);
	}

	[Constructor]
	public GeoObjectRef () : base (Descriptor)
	{
	}

	/// <summary>
	/// The hash is fixed here and not updated later, so it must run after all three fields are set.
	/// The parameterless constructor leaves it zero until Decode.
	/// </summary>
	void _init ()
	{
		mHashCode = HashCodeCombiner.CombineObject (mNamespace, 0);
		mHashCode = HashCodeCombiner.CombineString (mObjectString, mHashCode, true);
		mHashCode = HashCodeCombiner.MixInt ((int)mObjectType, mHashCode);
	}

	/// <summary>Descriptor for this structure.</summary>
	public static readonly ReadContext Descriptor = new ComponentFormatOf<GeoObjectRef> ("GeoObjectId", 0x2E);
}
