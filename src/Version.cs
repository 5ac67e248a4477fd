/*
 * Defines module version identity: subclasses supply name, major and minor numbers and build date,
 * and the base class orders, compares and formats those values. It also holds a shared grammar
 * descriptor produced by a factory method, plus several marker attributes.
 */
using System;

[Singleton]
public abstract class ModuleVersion : IEquatable<ModuleVersion>, IComparable<ModuleVersion> {
    internal static readonly SingletonBase<Grammar> Descriptor =
    	  new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateDescriptor));

	[Configure]
	static Grammar CreateDescriptor() {
		return Grammar.Of(152)
			.PutData(NumberParser.NumberGrammar.Named("digit"))
			.PutData("descriptor")
			.PutData((GrammarList<GrammarSymbol>)null);
	}

	public string VersionText => TextBuilder.CreateEncoder("#.#").Arg(VersionMajor, NumberStyle.Default).LastArg(VersionMinor, NumberStyle.Default);

	/// <summary>
	/// Orders by name ascending, then by major, minor and build date with each comparison negated.
	/// Within one name, the higher version and later date string therefore sort first. other must
	/// not be null, since it is dereferenced.
	/// </summary>
	public int CompareTo(ModuleVersion other) {
		int key;
		if ((key = StringUtil.Compare(ModuleName, other.ModuleName))!=0)
			return key;
		if ((key = -ArrayUtil.Compare(VersionMajor, other.VersionMajor))!=0)
			return key;
		if ((key = -ArrayUtil.Compare(VersionMinor, other.VersionMinor))!=0)
			return key;
		return -StringUtil.Compare(BuildDate, other.BuildDate);
	}

	/// <summary>
	/// Value equality over all four properties, where string == compares text rather than
	/// references.
	/// </summary>
	public bool Equals(ModuleVersion other) {
		if (other==null) return false;
		if (other==(object)this) return true;
		return other.BuildDate==BuildDate && other.ModuleName==ModuleName && other.VersionMajor==VersionMajor && other.VersionMinor==VersionMinor;
	}

	/// <summary>
	/// Joins the chosen parts with spaces and puts "- " before the date only when something comes
	/// ahead of it. The final Trim drops the trailing space, so name and version alone for module X
	/// at 1.0 give "X v1.0".
	/// </summary>
	public string Describe(bool withName, bool withVersion=true, bool withDate=true) {
		var builder = new CharArrayBuilder(32);

		if (withName) {
			builder.Append(ModuleName);
			builder.Append(' ', 1);
		}

		if (withVersion) {
			builder.Append('v', 1);
			builder.Append(VersionMajor, NumberStyle.Default);
			builder.Append('.', 1);
			builder.Append(VersionMinor, NumberStyle.Default);
			builder.Append(' ', 1);
		}

		if (withDate) {
			if (withName | withVersion) builder.Append("- ");
			builder.Append(BuildDate);
		}
		return builder.ToString().Trim();
	}

	public abstract string BuildDate { get; }

	public abstract string ModuleName { get; }

	public abstract int VersionMajor { get; }

	public abstract int VersionMinor { get; }

	public override string ToString() {
		return Describe(true, true, true);
	}
}

[FirstMarker]
sealed class FirstMarkerAttribute : Attribute { }

[FirstMarker]
sealed class SecondMarkerAttribute2 : Attribute { }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property)]
sealed class MemberTagAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property)]
sealed class MemberFlagAttribute : Attribute { }
