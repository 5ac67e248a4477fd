/*
 * Models a code-generation workspace and reads and writes it as a binary file. A Workspace holds
 * projects, build targets, source conditions and identity data. Its file is an 8-byte header, a
 * version byte, a flavour byte, then a deflate-compressed body. Every model class lists its fields
 * through SlotCount and GetSlot; each SlotCount equals the number of cases its GetSlot answers,
 * and any other index yields null. Projects pick their declarations from the workspace's Options
 * registry and cache them until ResetCache. BuildTarget chooses a language generator from its
 * LanguageKey and resolves output paths against the project's workspace.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

/// <summary>
/// A named project inside a Workspace, with properties, a path, an optional target context and an
/// optional ScopeMap that decide which declarations it owns.
/// </summary>
internal sealed class Project : ContextHolder
{
	public readonly ReferenceNode.SingleReference<ScopeMap>.NullableSingleReference Scope;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference ProjectName;
	public readonly ItemList<GlobalProperty>.ChildListSlot Properties;
	public readonly ReferenceNode.ClassReference<FilePath>.SetClassReference ProjectPath;
	public readonly ReferenceNode.ClassReference<Context>.SetClassReference Target;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference RootNamespace;
	/// <summary>
	/// Caches the array built by Items; ResetCache clears it so the next read rebuilds it from the
	/// current Target, Scope and Options.
	/// </summary>
	private ResettableSlot<DeclarationBase[]> itemsSlot;

	public override int SlotCount { get { return 6; } }

	public Project()
	{
		ProjectName = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
		RootNamespace = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
		Properties = new ItemList<GlobalProperty>.ChildListSlot(this);
		ProjectPath = new ReferenceNode.ClassReference<FilePath>.SetClassReference(this, null);
		Scope = new ReferenceNode.SingleReference<ScopeMap>.NullableSingleReference(this);
		Target = new ReferenceNode.ClassReference<Context>.SetClassReference(this, null);
	}

	public override void ResetCache()
	{
		base.ResetCache();
		// Without this reset, Items would keep returning declarations chosen under the old Target
		// or Scope values.
		itemsSlot.Reset(null);
	}

	/// <summary>
	/// The case order fixes the index of each field; SlotCount must stay at 6 to match it.
	/// </summary>
	public override Child GetSlot(int i)
	{
		switch (i)
		{
			case 0: return Scope;
			case 1: return ProjectName;
			case 2: return Properties;
			case 3: return ProjectPath;
			case 4: return Target;
			case 5: return RootNamespace;
			default: return null;
		}
	}

	public override string ToString() { return ProjectName.RawValue ?? "[unnamed]"; }

	internal DeclarationBase[] Items
	{
		get
		{
			// The filter runs only while the slot can be claimed; after Set, later reads return
			// the same array until ResetCache.
			if (itemsSlot.CanClaim)
				itemsSlot.Set(EnumerateItems().ToArray(), null);
			return itemsSlot.Value;
		}
	}

	/// <summary>
	/// Lazy query that is materialized only by Items.
	/// </summary>
	private IEnumerable<DeclarationBase> EnumerateItems()
	{
		Workspace workspace = OwnerWorkspace;
		Context target = Target.RawValue;
		ScopeMap scope = Scope.RawValue;
		// Flattens every member of every header entry, keeping the header in a Pair only during
		// filtering. A member is kept when its FullName includes the target (or no target is set),
		// when the ScopeMap evaluates it to nonzero (or no scope is set), and when its FullName
		// does not include the disposable type. With both Target and Scope unset, every member
		// passes except the disposable ones.
		return workspace.Options.Target.Entries
			.SelectMany(header => header.Modifiers.Target.Members, (header, item) => new Pair<HeaderNode, DeclarationBase>(header, item))
			.Where(pair => (target == null || pair.Second.FullName.Includes(target))
				&& (scope == null || scope.Evaluate(pair.Second.FullName) != 0)
				&& !pair.Second.FullName.Includes(WellKnownNames.DisposableType))
			.Select(pair => pair.Second);
	}
}

/// <summary>
/// Rule group over Context values, used by Project.Scope; its three slots are the inherited Result,
/// Excludes and Includes.
/// </summary>
internal sealed class ScopeMap : RuleGroupBase<Context, ScopeEntry, ScopeMap>
{
	public override int SlotCount { get { return 3; } }
	public override Child GetSlot(int i)
	{
		switch (i)
		{
			case 0: return Result;
			case 1: return Excludes;
			case 2: return Includes;
			default: return null;
		}
	}
}

/// <summary>
/// One scope rule keyed by a Context, plus the inherited Counter.
/// </summary>
internal sealed class ScopeEntry : ValueFilter<Context>
{
	public readonly ReferenceNode.ClassReference<Context>.SetClassReference Key;
	public override int SlotCount { get { return 2; } }
	public ScopeEntry() { Key = new ReferenceNode.ClassReference<Context>.SetClassReference(this, null); }
	public override Child GetSlot(int i) { switch (i) { case 0: return Key; case 1: return Counter; default: return null; } }
	/// <summary>
	/// Matches when the key's context includes the value.
	/// </summary>
	public override bool Accepts(Context value) { return Key.Target.Includes(value); }
	/// <summary>
	/// Tests inclusion in the opposite direction from Accepts: the value must include the key. It
	/// fires only when a value is given and the key has been set; a null value is never rejected.
	/// </summary>
	public override bool Rejects(Context value) { if (value == null) return false; return Key.IsNotDefault && value.Includes(Key.Target); }
	/// <summary>
	/// An entry without a key prints as "*", e.g. "* @ 3".
	/// </summary>
	public override string ToString() { Context key = Key.RawValue; return ((object)key != null ? (string)key : "*") + " @ " + Counter.StoredValue.ToString(); }
}

internal sealed partial class SourceCondition : ContextHolder
{
	/// <summary>
	/// Preprocessor-style text deciding whether a block is active; Identifier, Mode and TargetMap
	/// together locate the condition through Workspace.FindCondition and
	/// BuildTarget.GetConditionText.
	/// </summary>
	public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference Condition;
	public readonly ReferenceNode.EnumReference<NativeBlockPlacement> Mode;

	public readonly ReferenceNode.EquatableValueReference<System.Guid> Identifier;
	public readonly ReferenceNode.ChildCollectionReference<LanguageKey, BuildTarget>.PresentChildReference TargetMap;

	public override int SlotCount { get { return 4; } }
	/// <summary>
	/// Evaluated again on every read; nothing is cached.
	/// </summary>
	public bool IsActive { get { return EvaluateCondition(Condition.RawValue); } }

	public SourceCondition()
	{
		Condition = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this);
		Mode = new ReferenceNode.EnumReference<NativeBlockPlacement>(this);
		Identifier = new ReferenceNode.EquatableValueReference<System.Guid>(this);
		TargetMap = new ReferenceNode.ChildCollectionReference<LanguageKey, BuildTarget>.PresentChildReference(this, new ReferenceSelector<LanguageKey, BuildTarget>(SelectTargets));
	}

	/// <summary>
	/// Empty or blank text counts as active.
	/// </summary>
	public static bool EvaluateCondition(string condition)
	{
		if (string.IsNullOrWhiteSpace(condition)) return true;
		condition = condition.Trim().ToUpperInvariant();
		if (condition.Contains("TODO:")) return true;
		var lines = new System.Collections.Generic.List<string>();
		using (var sr = new StringReader(condition))
		{
			while (true)
			{
				var line = sr.ReadLine();
				if (line == null) break;
				// Blank lines are dropped, so indices passed to EvaluateLines refer only to
				// non-empty trimmed lines.
				line = line.Trim().ToLowerInvariant();
				if (line.Length == 0) continue;
				lines.Add(line);
			}
		}
		return EvaluateLines(lines, 0);
	}

	public override Child GetSlot(int i) { switch (i) { case 0: return Condition; case 1: return Mode; case 2: return Identifier; case 3: return TargetMap; default: return null; } }
	/// <summary>
	/// Walks directive lines with a stack of flags, one per open #if, and skips lines that are not
	/// directives. It returns true as soon as an #else or #endif finds no open #if, or an #endif
	/// closes a false entry. Otherwise it returns false at the end. Trace: "#if
	/// defined(codex_platform_x)" then "#endif" pushes false and pops false, giving true. "#if foo"
	/// then "#endif" pushes true and pops true, giving false.
	/// </summary>
	private static bool EvaluateLines(System.Collections.Generic.IList<string> lines, int i)
	{
		var stack = new System.Collections.Generic.Stack<bool>();
		while (i < lines.Count)
		{
			var line = lines[i++];
			if (line.StartsWith("#if"))
			{
				// Nested #if lines always push true; only an outermost platform test pushes false.
				stack.Push(stack.Count > 0 || !line.StartsWith("#if defined(codex_platform_"));
			}
			else if (line.StartsWith("#elif "))
			{

			}
			else if (line.StartsWith("#else"))
			{
				// An #else with no open #if ends evaluation as active.
				if (stack.Count == 0)
					return true;
				stack.Pop();
				// Replacing the top with true means an #else branch never makes its #endif return
				// true.
				stack.Push(true);
			}
			else if (line.StartsWith("#endif"))
			{
				// Example: "#if defined(codex_platform_x)", "#else", "#endif" pushes false, flips
				// it to true at #else, and pops true, so the walk runs to the end and returns
				// false.
				if (stack.Count == 0 || !stack.Pop())
					return true;
			}
		}
		return false;
	}
}

/// <summary>
/// A name/value pair attached to a Project or BuildTarget.
/// </summary>
internal sealed class GlobalProperty : ContextHolder
{
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Name;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Value;
	public override int SlotCount { get { return 2; } }
	/// <summary>
	/// Both parts must be non-empty; a property with an empty value is ignored by TryGetProperty.
	/// </summary>
	public bool IsDefined { get { return !string.IsNullOrEmpty(Name.RawValue) && !string.IsNullOrEmpty(Value.RawValue); } }
	/// <summary>
	/// Missing parts print as "?", e.g. $(Name) = "?".
	/// </summary>
	public GlobalProperty() { Name = new ReferenceNode.ClassReference<string>.SetClassReference(this, null); Value = new ReferenceNode.ClassReference<string>.SetClassReference(this, null); } public override Child GetSlot(int i) { switch (i) { case 0: return Name; case 1: return Value; default: return null; } } public override string ToString() { return "$(" + (Name.RawValue ?? "?") + ") = \"" + (Value.RawValue ?? "?") + '"'; }
}

internal static class PropertyExtensions
{
	/// <summary>
	/// Returns null for a null list, a null name or a missing property; otherwise returns whatever
	/// BoolText.Parse makes of the stored text.
	/// </summary>
	public static bool? GetBoolProperty(this System.Collections.Generic.IEnumerable<GlobalProperty> properties, string name)
	{
		if (properties == null || name == null)
			return null;
		string value;
		if (!TryGetProperty(properties, name, out value))
			return null;
		return BoolText.Parse(value);
	}

	/// <summary>
	/// Linear scan where the first defined property with a matching name wins; later duplicates are
	/// never seen.
	/// </summary>
	public static bool TryGetProperty(this System.Collections.Generic.IEnumerable<GlobalProperty> properties, string name, out string value)
	{
		if (properties == null || name == null)
		{
			value = null;
			return false;
		}
		foreach (var property in properties)
		{
			if (property.IsDefined && property.Name.ValueEquals(name))
			{
				value = property.Value.Target;
				return true;
			}
		}
		value = null;
		return false;
	}
}

internal sealed partial class Workspace : ContextHolder
{
	public readonly ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference BasePath;
	public readonly ItemList<ProjectId>.ChildListSlot ProjectKeys;
	public readonly ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference SourcePath;
	public readonly ReferenceNode.SingleReference<ProjectId>.NonCreatingSingleReference ProjectId;
	public readonly ReferenceNode.SingleReference<FilterRuleNode>.NullableSingleReference MainProject;
	public readonly ItemList<Project>.ReferenceListSlot Projects;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Owner;
	public readonly ItemList<SourceCondition> Conditions;
	public readonly ReferenceNode.ClassReference<FilePath>.SetClassReference FilePath;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Description;
	public readonly ItemList<BuildTarget>.ReferenceListSlot Targets;
	/// <summary>
	/// Declaration registry that Project.EnumerateItems reads through Options.Target.Entries.
	/// </summary>
	internal readonly ReferenceNode.SingleReference<CoreTypeRegistry>.NullableSingleReference Options;

	/// <summary>
	/// Must match the twelve cases of GetSlot below.
	/// </summary>
	public override int SlotCount { get { return 12; } }

	public Workspace()
	{
		BasePath = new ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference(this);
		SourcePath = new ReferenceNode.ClassReference<FilePath>.AlwaysSetClassReference(this);
		ProjectId = new ReferenceNode.SingleReference<ProjectId>.NonCreatingSingleReference(this);
		MainProject = new ReferenceNode.SingleReference<FilterRuleNode>.NullableSingleReference(this);
		Options = new ReferenceNode.SingleReference<CoreTypeRegistry>.NullableSingleReference(this);
		Projects = new ItemList<Project>.ReferenceListSlot(this);
		Conditions = new ItemList<SourceCondition>.ChildListSlot(this);
		ProjectKeys = new ItemList<ProjectId>.ChildListSlot(this);
		FilePath = new ReferenceNode.ClassReference<FilePath>.SetClassReference(this, null);
		Targets = new ItemList<BuildTarget>.ReferenceListSlot(this);
		Owner = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
		Description = new ReferenceNode.ClassReference<string>.SetClassReference(this, null);
	}

	public override Child GetSlot(int i)
	{
		switch (i)
		{
			case 0: return BasePath;
			case 1: return ProjectKeys;
			case 2: return SourcePath;
			case 3: return ProjectId;
			case 4: return MainProject;
			case 5: return Options;
			case 6: return Projects;
			case 7: return Owner;
			case 8: return Conditions;
			case 9: return FilePath;
			case 10: return Description;
			case 11: return Targets;
			default: return null;
		}
	}

	/// <summary>
	/// The target is compared by reference, so a null target matches only conditions whose
	/// OptionalItem is null. The first match in list order is returned.
	/// </summary>
	public SourceCondition FindCondition(System.Guid id, NativeBlockPlacement mode, BuildTarget target)
	{
		return Conditions.FirstOrDefault(c => c.Identifier.ValueEquals(id) && c.Mode.StoredValue == mode && ReferenceEquals(c.TargetMap.OptionalItem, target));
	}

	/// <summary>
	/// Makes the path absolute, then tries to make it relative to the location GetFullPath gives
	/// for null. If MakeRelative returns null the absolute path is kept, and a result equal to
	/// FilePath.Empty becomes null.
	/// </summary>
	public FilePath NormalizePath(FilePath path)
	{
		if (path == null)
			return null;
		path = GetFullPath(path);
		path = PathExtensions.MakeRelative(path, GetFullPath(null), false, true) ?? path;
		if (global::FilePath.Empty.Equals(path))
			return null;
		return path;
	}

	/// <summary>
	/// Targets without a key are skipped. string.Equals lets a null name match a null variant.
	/// </summary>
	public BuildTarget FindTarget(Language language, string name)
	{
		return Targets.FirstOrDefault(t => !t.Key.IsDefault && t.Key.Target.Language.ValueEquals(language) && string.Equals(name, t.Key.Target.Variant.RawValue));
	}

	/// <summary>
	/// With api set, the regular file is written first, then a second file whose extension is
	/// replaced by ".api" is written with flavour byte 1 and level 2.
	/// </summary>
	public void Save(bool api = false)
	{
		FilePath path = FilePath.Target;
		if (api)
		{
			Save(false);
			path = path.RemoveExtension('.').Append(".api");
		}
		// FileMode.Create truncates an existing file.
		using (var stream = new FileStream(GetFullPath(path).ToString(), FileMode.Create, FileAccess.Write, FileShare.None))
		{
			// The layout must mirror Load: header, a zero version byte, a flavour byte, then the
			// compressed body.
			stream.Write(format_header, 0, 8);
			stream.Write(new byte[1], 0, 1);
			stream.Write(new[] { api ? (byte)1 : (byte)0 }, 0, 1);
			// Disposing the writer also disposes the buffered and deflate streams, which completes
			// the compressed data before the file stream closes.
			using (var writer = new BinaryWriter(new BufferedStream(new DeflateStream(stream, CompressionMode.Compress))))
			{
				WriteTo(writer, api ? 2 : 1);
				writer.Flush();
			}
		}
	}

	public override string ToString() { return ProjectId.ToString(); }

	/// <summary>
	/// Returns the child itself for these five slots and null for all others; changed is left
	/// untouched.
	/// </summary>
	protected override Child ResolveChild(Child child, ref int changed)
	{
		if (child == ProjectKeys || child == ProjectId || child == Options || child == Conditions || child == Description)
			return child;
		return null;
	}

	/// <summary>
	/// Checks the header, requires version byte 0, and accepts flavour 1 only when allowApi is set.
	/// CompleteLoad runs on the deserialized workspace before it is returned.
	/// </summary>
	internal static Workspace Load(FilePath path, bool allowApi)
	{
		using (var stream = new FileStream(path.ToString(), FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			if (!ArrayUtil2<byte>.SequenceEqual(read_bytes(stream, 8), format_header, null))
				throw ContextErrors.FileFormatError("not a PSI file");
			if (read_bytes(stream, 1)[0] != 0)
				throw ContextErrors.FileFormatError("invalid PSI file version");
			switch (read_bytes(stream, 1)[0])
			{
				case 0: break;
				case 1:
					if (!allowApi)
						throw ContextErrors.FileFormatError("cannot load API as PSI");
					break;
				default: throw ContextErrors.FileFormatError("invalid PSI file flavour");
			}
			using (var reader = new BinaryReader(new BufferedStream(new DeflateStream(stream, CompressionMode.Decompress))))
			{
				var workspace = ObjectBase.Deserialize<Workspace>(reader, allowApi);
				workspace.CompleteLoad();
				return workspace;
			}
		}
	}

	/// <summary>
	/// Stream.Read may return fewer bytes than asked, so it loops; e.g. n=8 with a first read of 5
	/// takes a second read for the last 3. A zero-byte read before n bytes throws an end-of-file
	/// format error.
	/// </summary>
	private static byte[] read_bytes(System.IO.Stream stream, int n)
	{
		byte[] buffer = new byte[n];
		for (int i = 0; i < n; )
		{
			int count;
			if ((count = stream.Read(buffer, i, n - i)) == 0)
				throw ContextErrors.FileFormatError("end of file");
			i += count;
		}
		return buffer;
	}

	/// <summary>
	/// Major and minor come from this workspace's ProjectId version. The source text is read as
	/// UTF-8 from the SourcePath of the project's own workspace.
	/// </summary>
	internal Scope CreateInfo(Project project)
	{
		Version version = ProjectId.Target.Version.Target;
		return new Scope(Owner.Target, Description.Target, project.ProjectName.Target, project.RootNamespace.Target, version.Major.StoredValue, version.Minor.StoredValue, PathExtensions.ReadAllText(GetFullPath(project.OwnerWorkspace.SourcePath.Target), TextEncoding.Utf8, false));
	}

	/// <summary>
	/// The first project whose Items contains the same object (by reference) decides the style.
	/// Reading Items may build and cache that project's item array.
	/// </summary>
	internal NameProvider GetNamingStyle(DeclarationBase item)
	{
		foreach (Project project in Projects)
		{
			foreach (DeclarationBase i in project.Items)
			{
				if (ReferenceEquals(i, item))
				{
					string style;
					// Without a naming-style property, or when the item is in no project, the
					// default style is used.
					if (!PropertyExtensions.TryGetProperty(project.Properties, BuildFlags.NamingStyle.Name, out style))
						return ProjectDefaults.DefaultNamingStyle;
					// Style "Camel" resolves to the type CamelNamingStyle in NameProvider's
					// namespace.
					style = typeof(NameProvider).Namespace + "." + style + "NamingStyle";
					NameProvider namingStyle;
					// Any failure in lookup or construction, or an instance that is not a
					// NameProvider, ends in InvalidOperation naming the project.
					try { namingStyle = System.Activator.CreateInstance(TypeLookup.Find(style)) as NameProvider; }
					catch (System.Exception) { namingStyle = null; }
					if (namingStyle == null)
						throw ContextErrors.InvalidOperation(project);
					return namingStyle;
				}
			}
		}
		return ProjectDefaults.DefaultNamingStyle;
	}

	/// <summary>
	/// ProjectKeys and Conditions are replaced by the other workspace's entries. Options and
	/// Description are overwritten even when the other's values are unset.
	/// </summary>
	internal void MergeFrom(Workspace other)
	{
		ProjectKeys.Clear();
		foreach (ProjectId key in other.ProjectKeys)
			ProjectKeys.Add(key);

		// Adoption runs before the comparison, so an unset local id never causes a mismatch.
		if (ProjectId.IsDefault && other.ProjectId.IsNotDefault)
			ProjectId.Target = other.ProjectId.Target;
		if (ProjectId.IsNotDefault && other.ProjectId.IsNotDefault && !ProjectId.Target.Equals(other.ProjectId.Target))
			throw ContextErrors.InvalidOperation(string.Format("Mismatching project IDs:\n{0}\n{1}", ProjectId, other.ProjectId));

		Options.Target = other.Options.Target;

		Conditions.Clear();
		foreach (SourceCondition condition in other.Conditions)
			Conditions.Add(condition);
		Description.Target = other.Description.Target;
	}

	/// <summary>
	/// Written by Save and compared byte for byte by Load; both handle exactly 8 bytes.
	/// </summary>
	private static readonly byte[] format_header = new byte[] { 0x89, 0x70, 0x73, 0x69 /*psi*/, 0x0D, 0x0A, 0x1A, 0x0A };
}

/// <summary>
/// Identifies a workspace by GUID and version, with an optional variant.
/// </summary>
internal sealed class ProjectId : ContextHolder, System.IEquatable<ProjectId>, System.IComparable<ProjectId>
{
	public readonly ReferenceNode.EquatableValueReference<System.Guid> Guid;
	public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference Variant;
	public readonly ReferenceNode.SingleReference<Version>.NullableSingleReference Version;
	public override int SlotCount { get { return 3; } }
	/// <summary>
	/// Finds the first workspace in Context.Workspaces whose ProjectId equals this one.
	/// </summary>
	public Workspace Workspace { get { return Context.Workspaces.FirstOrDefault(IsIdOf); } }
	public ProjectId() { Guid = new ReferenceNode.EquatableValueReference<System.Guid>(this); Variant = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this); Version = new ReferenceNode.SingleReference<Version>.NullableSingleReference(this); }
	/// <summary>
	/// Orders by GUID text, then major, then minor version; Variant plays no part.
	/// </summary>
	public int CompareTo(ProjectId other) { int c; if ((c = Guid.ToString().CompareTo(other.Guid.ToString())) != 0) return c; if ((c = Version.Target.Major.StoredValue.CompareTo(other.Version.Target.Major.StoredValue)) != 0) return c; if ((c = Version.Target.Minor.StoredValue.CompareTo(other.Version.Target.Minor.StoredValue)) != 0) return c; return 0; }
	/// <summary>
	/// Equality uses GUID and Version only. The hash uses the GUID text alone, so equal ids always
	/// hash alike.
	/// </summary>
	public bool Equals(ProjectId other) { if (other == this) return true; if (other == null) return false; return Guid.Equals(other.Guid) && Version.Equals(other.Version); } public override Child GetSlot(int i) { switch (i) { case 0: return Guid; case 1: return Variant; case 2: return Version; default: return null; } } public override int GetHashCode() => StringUtil.GetStableHash(Guid.ToString());
	/// <summary>
	/// Prints as upper-case GUID, "/", the version such as "v1.2", and "/variant" only when a
	/// variant is set.
	/// </summary>
	public override string ToString() { if (Variant.IsDefault) return Guid.StoredValue.ToString().ToUpper() + '/' + Version; return Guid.StoredValue.ToString().ToUpper() + '/' + Version + '/' + Variant; }
	protected override bool EqualsObject(ContextBase other) { return Equals(other as ProjectId); }
	private bool IsIdOf(Workspace workspace) { return Equals(workspace.ProjectId.RawValue); }
}

/// <summary>
/// An output target: a language key, path prefix and suffix, and properties.
/// </summary>
internal sealed class BuildTarget : ContextHolder, GenerationContext
{
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Prefix;
	public readonly ReferenceNode.SingleReference<LanguageKey>.NullableSingleReference Key;
	public readonly ItemList<GlobalProperty> Properties;
	public readonly ReferenceNode.ClassReference<string>.SetClassReference Suffix;

	public override int SlotCount { get { return 4; } }
	/// <summary>
	/// Prefix and Suffix default to empty strings.
	/// </summary>
	public BuildTarget() { Prefix = new ReferenceNode.ClassReference<string>.SetClassReference(this, ""); Key = new ReferenceNode.SingleReference<LanguageKey>.NullableSingleReference(this); Suffix = new ReferenceNode.ClassReference<string>.SetClassReference(this, ""); Properties = new ItemList<GlobalProperty>.ChildListSlot(this); }
	/// <summary>
	/// A target is consistent when it has no key and no generator, or a key whose language has a
	/// generator (Cpp, Cs or Java).
	/// </summary>
	public override bool IsConsistent() { return Key.IsDefault == (LanguageHandler == null); }

	public static readonly LogChannel TraceChannel = LogFactory.GetChannel("CodeX.Framework.Psi.Model.Target");

	public override Child GetSlot(int i) { switch (i) { case 0: return Prefix; case 1: return Key; case 2: return Properties; case 3: return Suffix; default: return null; } }

	/// <summary>
	/// Same matching as Workspace.FindCondition with this target; returns the condition text, or
	/// null when nothing matches.
	/// </summary>
	public string GetConditionText(System.Guid id, NativeBlockPlacement mode)
	{ return OwnerWorkspace.Conditions.Where(condition => condition.Identifier.ValueEquals(id) && condition.Mode.StoredValue == mode && ReferenceEquals(condition.TargetMap.OptionalItem, this)).Select(x => x.Condition.RawValue).FirstOrDefault(); }

	/// <summary>
	/// The suffix text, preceded by the prefix text when withPrefix is set, is appended to the
	/// project path only when the result is non-empty; the path is then made absolute through the
	/// project's workspace.
	/// </summary>
	[HotPath] public FilePath ResolvePath(Project project, bool withPrefix = false)
	{
		var s = "";
		if (withPrefix) s += Prefix?.ToString();
		s += Suffix?.ToString();
		FilePath path = project.ProjectPath.Target;
		if (s != "") path = path.Append(s);
		return project.OwnerWorkspace.GetFullPath(path);
	}

	public override string ToString() { return string.Format("{0} [{1}]", Key, Suffix); }

	/// <summary>
	/// Returns null for an unset key or an unhandled language; a new generator instance is
	/// requested on each read.
	/// </summary>
	internal ProjectGeneratorBase LanguageHandler
	{
		get
		{
			if (!Key.IsNotDefault)
				return null;
			switch (Key.Target.Language.StoredValue)
			{
				case Language.Cpp: return CppGenerator.Instance.GetInstance();
				case Language.Cs: return CSharpGenerator.Instance.GetInstance();
				case Language.Java: return JavaGenerator.Instance.GetInstance();
				default: return null;
			}
		}
	}

	/// <summary>
	/// Throws when no generator exists for the key; otherwise the generator builds the project
	/// model for this target.
	/// </summary>
	internal FileContext CreateCodeGenerator(Project project, bool generationPass = false)
	{
		if (Logger.IsEnabled(TraceChannel))
			Logger.Trace(TraceChannel, string.Format("Creating source code generator for target lanugage {0}.", LanguageHandler?.Name));

		var generator = LanguageHandler;
		if (generator == null)
			throw ContextErrors.InvalidOperation("Bad programming language type: " + Key?.ToString());
		return generator.BuildProjectModel(project, this, generationPass);
	}
}

/// <summary>
/// Language plus an optional variant; both take part in equality.
/// </summary>
internal sealed class LanguageKey : ContextHolder, System.IEquatable<LanguageKey>
{
	public readonly ReferenceNode.EnumReference<Language> Language;
	public readonly ReferenceNode.ClassReference<string>.AlwaysSetClassReference Variant;
	public override int SlotCount { get { return 2; } }
	public LanguageKey() { Language = new ReferenceNode.EnumReference<Language>(this); Variant = new ReferenceNode.ClassReference<string>.AlwaysSetClassReference(this); }
	/// <summary>
	/// Prints as the upper-case language name, e.g. "CS", followed by "&lt;variant&gt;" when a
	/// variant is set.
	/// </summary>
	public bool Equals(LanguageKey other) { if (other == this) return true; if (other == null) return false; return Language.Equals(other.Language) && Variant.Equals(other.Variant); } public override Child GetSlot(int i) { switch (i) { case 0: return Language; case 1: return Variant; default: return null; } } public override string ToString() { string s = Language.StoredValue.ToString().ToUpperInvariant(); if (!Variant.IsDefault) return s + '<' + Variant + '>'; return s; }
}

/// <summary>
/// Major/minor pair ordered by major, then minor.
/// </summary>
internal sealed class Version : ContextHolder, System.IComparable<Version>, System.IEquatable<Version>
{
	public readonly ReferenceNode.EquatableValueReference<int> Major;
	public readonly ReferenceNode.EquatableValueReference<int> Minor;
	public override int SlotCount { get { return 2; } }
	public Version() { Major = new ReferenceNode.EquatableValueReference<int>(this); Minor = new ReferenceNode.EquatableValueReference<int>(this); }
	public int CompareTo(Version other) { int c; if ((c = Major.StoredValue.CompareTo(other.Major.StoredValue)) != 0) return c; if ((c = Minor.StoredValue.CompareTo(other.Minor.StoredValue)) != 0) return c; return 0; }
	/// <summary>
	/// Every Version returns the same hash code, which stays consistent with Equals.
	/// </summary>
	public bool Equals(Version other) { if (other == this) return true; if (other == null) return false; return Major.Equals(other.Major) && Minor.Equals(other.Minor); } public override Child GetSlot(int i) { switch (i) { case 0: return Major; case 1: return Minor; default: return null; } } public override int GetHashCode() => 1975703855;
	/// <summary>
	/// Prints as "v" followed by major and minor, e.g. "v1.2".
	/// </summary>
	public override string ToString() { return "v" + Major + '.' + Minor; } protected override bool EqualsObject(ContextBase other) { return Equals(other as Version); }
}
