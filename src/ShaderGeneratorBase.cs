/*
 * Base for shader code generators: a visitor over the program's code units that rejects the node
 * kinds listed below, plus static checks that derived classes apply to entry points and stage
 * methods. Generate sorts the queued imports and clears the buckets. It prepares one directory per
 * stage, plus one per suffix and stage, under the root and the optional fallback root. It then
 * visits every unit and, when a namespace root is set, hands each suffix bucket to WriteBucket.
 * Derived classes filter existing files through ShouldEmit, add entries through AddBucketEntry
 * while visiting, and may override the hooks.
 */
using System;
using System.IO;
using System.Collections.Generic;

abstract class ShaderGeneratorBase : NodeVisitor, IShaderGenerator
{
	protected readonly IIndexedList<ImportKey> Imports;
	/// <summary>
	/// Each key adds a suffixed directory per stage in ScanRoot. The value arrays are not read in
	/// this class.
	/// </summary>
	protected readonly IPairDeque<string, string[]> Suffixes;
	public CodeLibrary Program { get; set; }
	public NameMapping[] Stages { get; set; }
	public FilePath FallbackRoot { get; set; }
	public FilePath RootNode { get; set; }
	public FilePath NamespaceRoot { get; set; }
	/// <summary>
	/// Keyed by suffix, with "" for entries that have none. Each value is a set ordered by
	/// BindingEntry.CompareTo.
	/// </summary>
	readonly IDictionaryBase<string, IArrayList<BindingEntry>> buckets;

	protected abstract bool ShouldEmit(FilePath path);

	public void Generate()
	{
		DefaultComparers<ImportKey>.Sort(Imports, 0, -1);
		// Cleared so that repeated Generate calls start without the previous run's entries.
		buckets.Clear();
		
		ScanRoot(RootNode);
		if ( FallbackRoot != null )
		{
			ScanRoot(FallbackRoot);
		}
		foreach ( CodeUnit unit in Program.Units.SecondValues )
		{
			unit.Accept(this, null);
		}
		FilePath extraRoot;
		// The extra root goes into the unsuffixed bucket after all units are visited. Like every
		// entry, it is dropped when NamespaceRoot is null.
		if ( (extraRoot = GetExtraRoot()) != null )
		{
			AddBucketEntry(extraRoot, null);
		}
		if ( NamespaceRoot != null )
		{
			foreach ( MapEntry<string, IArrayList<BindingEntry>> bucket in buckets )
			{
				// The base target is the fallback root, or else the root, made relative to
				// NamespaceRoot. The unsuffixed bucket writes there with a null suffix, and other
				// buckets append their key with a '.' separator and pass the key as suffix.
				FilePath target = FilePath.Empty.Combine(PathExtensions.MakeRelative(FallbackRoot ?? RootNode, NamespaceRoot, false, true));
				if ( bucket.Key != "" )
				{
					target = target.Combine('.', bucket.Key);
				}
				target = target.Normalize(true);
				WriteBucket(target, bucket.Key == "" ? null : bucket.Key, bucket.Value);
			}
		}
	}

	public void AddImport(string scope, string key, string tag = null, string extra = null)
	{
		Imports.Add(new ImportKey(scope, key, tag, extra));
	}

	public void AddSuffix(string name, params string[] values)
	{
		Suffixes.SetValue(name, values);
	}
	/// <summary>
	/// Each node kind from here on is rejected outright. All of these visits are sealed except the
	/// one for TypeParameterConstraint, which derived classes may override.
	/// </summary>
	public sealed override void Visit(ContractCompare node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ContractBinary node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ContractLiteral node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ContractName node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ContractInterval node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ContractSimple node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(DelegateSymbol node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ParameterList node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(DefaultExpression node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ParameterSymbol node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(CharLiteral node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(StringLiteral node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(MethodSymbol node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(PropertySymbol node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(MemberGroup node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(AnnotatedStatement node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(DebugBlock node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ForEachStatement node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ThrowStatement node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(TryStatement node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(GenericTypeReference node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public override void Visit(TypeParameterConstraint node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(ExceptionNode node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(MemberRefNode node, Object state)
	{
		throw CreateNotSupported(node);
	}
	public sealed override void Visit(TypeParamNode node, Object state)
	{
		throw CreateNotSupported(node);
	}

	[HotPath]
	protected static void CheckInputs(OverloadCandidate method)
	{
		// Every parameter needs no Kind and a DispatchThreadId or GroupThreadId system value. A
		// method with no parameters passes.
		for ( int i = 0; i < method.Parameters.Length; i++ )
		{
			SemanticInfo<ParameterInfo> info = AttributeArgumentExtensions.WrapAsValue<ParameterInfo>(method.Parameters.GetAt(i));
			if ( info.Kind != 0 )
			{
				throw CreateNotSupported(method);
			}
			ShaderSystemValue systemValue = info.SystemValue;
			if ( systemValue != ShaderSystemValue.DispatchThreadId && systemValue != ShaderSystemValue.GroupThreadId )
			{
				throw CreateNotSupported(method);
			}
		}
	}

	/// <summary>
	/// The return type must be a StageInOut struct. The body needs at least three statements: first
	/// a variable named "result" of exactly that type, and last a return of a call expression whose
	/// node is that same variable.
	/// </summary>
	protected static void CheckEntryPointParams(OverloadCandidate method)
	{
		SymbolNode returnSymbol = method.ReturnType.Symbol;
		if ( returnSymbol == null ||
			 AttributeArgumentExtensions.WrapAsValue<SymbolNode>(returnSymbol).Stage != ShaderRole.StageInOut )
		{
			throw CreateNotSupported(method);
		}
		var statements = method.Body.Statements;
		if ( statements.Length < 3 )
		{
			throw CreateNotSupported(method);
		}
		var declaration = statements.GetAt(0) as VariableStatement;
		if ( declaration == null || declaration.Variable.Name.DisplayText != "result" ||
			 !ReferenceEquals(declaration.Variable.Type.Symbol, method.ReturnType.Symbol) )
		{
			throw CreateNotSupported(method);
		}
		var returned = statements.GetAt(statements.Length - 1) as ReturnStatement;
		var call = returned == null ? null : returned.Value3 as NamedCallExpression;
		if ( call == null || !ReferenceEquals(call.Node, declaration.Variable) )
		{
			throw CreateNotSupported(method);
		}
	}

	[HotPath]
	protected static void CheckStageKind(OverloadCandidate method)
	{
		// Compared by reference against the predefined void type, so only that instance passes.
		if ( !ReferenceEquals(method.ReturnType, PredefinedType.Void) )
		{
			throw CreateNotSupported(method);
		}
	}

	[HotPath]
	protected static void CheckStageInputs(OverloadCandidate method)
	{
		// The return type must be a StageInOut struct. Each parameter must have no system value,
		// an interpolation kind of None, Linear or Centroid, and a type that is either FACE or a
		// StageInOut struct.
		if ( !method.ReturnType.HasSymbol ||
			 AttributeArgumentExtensions.WrapAsValue<SymbolNode>(method.ReturnType.Symbol).Stage != ShaderRole.StageInOut )
		{
			throw CreateNotSupported(method);
		}
		for ( int i = 0; i < method.Parameters.Length; i++ )
		{
			ParameterInfo parameter = method.Parameters.GetAt(i);
			SemanticInfo<ParameterInfo> info = AttributeArgumentExtensions.WrapAsValue<ParameterInfo>(parameter);
			if ( info.SystemValue != 0 )
			{
				throw CreateNotSupported(parameter);
			}
			if ( info.Kind != Attributes.None && info.Kind != Attributes.Linear && info.Kind != Attributes.Centroid )
			{
				throw CreateNotSupported(parameter);
			}
			if ( !IsFaceNode(parameter.Type) &&
				 (!parameter.Type.HasSymbol ||
				  AttributeArgumentExtensions.WrapAsValue<SymbolNode>(parameter.Type.Symbol).Stage != ShaderRole.StageInOut) )
			{
				throw CreateNotSupported(parameter);
			}
		}
	}

	[HotPath]
	protected internal static System.Exception CreateNotSupported(Object node)
	{
		// Only builds the exception, and callers throw it. The message holds the node's runtime
		// type name and its ToString text.
		return new Exception(string.Format(
			"Not supported ({0}):\n{1}",
			node.GetType().Name,
			node
		));
	}

	[HotPath]
	protected internal static System.Exception CreateNotSupportedWithDetail(Object node, string detail)
	{
		// Same message as above, with the detail text as a third line.
		return new Exception(string.Format(
			"Not supported ({0}):\n{1}\n{2}",
			node.GetType().Name,
			node,
			detail
		));
	}

	[HotPath]
	protected static bool IsFaceNode(TypeSymbol type)
	{
		// Matches on the type's printed text only.
		return type.ToString() == "FACE";
	}

	[Hook]
	protected virtual FilePath GetExtraRoot()
	{
		return null;
	}

	protected void AddBucketEntry(FilePath path, string label, int index = 0, string suffix = null)
	{
		// Without a namespace root, bucket entries are not recorded, since there is nothing to
		// make them relative to.
		if ( NamespaceRoot == null ) { return; }
		IArrayList<BindingEntry> bucket;
		string bucketKey = suffix ?? "";
		if ((bucket = ((IPairCollection<string, IArrayList<BindingEntry>>)buckets).GetValueOrDefault(bucketKey, null)) == null)
		{
			// Buckets are created on first use, with entries ordered by BindingEntry.CompareTo.
			buckets.SetValue(bucketKey, bucket = new OrderedTreeSet<BindingEntry>(new Comparison2<BindingEntry>(DefaultComparers<BindingEntry>.Compare), 12));
		}
		bucket.Add(new BindingEntry(FilePath.Empty.Combine(PathExtensions.MakeRelative(path, NamespaceRoot, false, true)), label, index, suffix));
	}

	private void ScanRoot(FilePath root)
	{
		foreach ( NameMapping stage in Stages )
		{
			// Creates the stage directory under the root and cleans it through DeleteRecursive.
			// The filter accepts every directory and each file that ShouldEmit accepts.
			PathExtensions.DeleteRecursive(PathExtensions.CreateDirectory(root.Child(stage.TargetName)), false, new PathFilter(AcceptStageFile), null);
			foreach ( MapEntry<string, string[]> suffix in Suffixes )
			{
				// The suffixed directory is the root with its extension trimmed, followed by "."
				// and the suffix key, then the stage name.
				PathExtensions.DeleteRecursive(PathExtensions.CreateDirectory(root.TrimExtension('.').AppendText("." + suffix.Key).Child(stage.TargetName)), false, new PathFilter(AcceptSuffixFile), null);
			}
		}
	}

[Hook]	internal virtual void WriteBucket(FilePath target, string suffix, IEnumerable<BindingEntry> entries){}
	/// <summary>
	/// Directories always pass, and only files are put to ShouldEmit.
	/// </summary>
	private bool AcceptStageFile(FilePath path, bool isFile) => !isFile || ShouldEmit(path);
	private bool AcceptSuffixFile(FilePath path, bool isFile) => !isFile || ShouldEmit(path);

	protected ShaderGeneratorBase()
	{
		Imports = new ArrayList<ImportKey>(12);
		Suffixes = new RankedTreeMap<string, string[]>(new Comparison2<string>(StringUtil.Compare), 12);
		buckets = new ConfigHashMap<string, IArrayList<BindingEntry>>(12);
	}
}

/// <summary>
/// Orders imports by scope, then tag, then extra, then key. The key is compared last, even though
/// it is the second constructor argument.
/// </summary>
sealed class ImportKey : IComparable<ImportKey>
{
	public readonly string Scope;
	public readonly string Extra;
	public readonly string Tag;
	public readonly string Key;
	public int CompareTo(ImportKey other)
	{
		int result;
		if ((result = StringUtil.Compare(Scope, other.Scope)) != 0) { return result; }
		if ((result = StringUtil.Compare(Tag, other.Tag)) != 0) { return result; }
		if ((result = StringUtil.Compare(Extra, other.Extra)) != 0) { return result; }
		if ((result = StringUtil.Compare(Key, other.Key)) != 0) { return result; }
		return 0;
	}
	internal ImportKey(string scope, string key, string tag, string extra)
	{
		Scope = scope;
		Key = key;
		Tag = tag;
		Extra = extra;
	}
}
