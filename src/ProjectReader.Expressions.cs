/*
 * Defines the expression nodes of a configuration language: indexing, environment lookups, list
 * mapping and filtering, identifiers, literals, member access, object construction, path literals
 * and unary operators, plus a base for named declarations. Each node handles a fixed set of steps
 * for itself and its children. Resolve binds and converts the children. Validate reports problems
 * to an ErrorCollector. ComputeResultType derives the static type. EvaluateCore fills an optional
 * target value, and WriteSourceCore prints the expression back as source.
 * ConfigMemberAccessExpression relies on Resolve running before Validate, evaluation or node
 * collection, because those steps read the value it caches during resolution.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Evaluates obj[index]: it takes the element at a numeric index from the list produced by the
/// object expression.
/// </summary>
internal sealed class ElementAccessExpression : ConfigExpression
{
	private readonly ConfigExpression myObject;
	private readonly ConfigExpression myIndex;

	/// <summary>
	/// Only the object decides constantness; the index expression's IsConstant is not consulted.
	/// </summary>
	public override bool IsConstant => myObject.IsConstant;
	public override int Precedence => 14;

	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		base.CollectNodes(point, res);

		myObject.CollectNodes(point, res);
		myIndex.CollectNodes(point, res);
	}
	/// <summary>
	/// Children are validated first, so their messages come before this node's. The type checks run
	/// only on resolved types, so an unresolved child adds no NotArrayType or InvalidValue error.
	/// </summary>
	public override void Validate(ErrorCollector verify)
	{
		myObject.Validate(verify);
		myIndex.Validate(verify);

        var oType = myObject.ResultType;
		if (oType.IsResolved && !oType.IsComposite)
			verify.Add(CompileErrors.NotArrayType(myObject, oType));

        var iType = myIndex.ResultType;
		if (iType.IsResolved && !iType.IsConvertibleTo(ConfigType.Number, false))
			verify.Add(CompileErrors.InvalidValue(myIndex, iType, ConfigType.Number));
	}

	protected override ConfigType ComputeResultType
	{
		get
		{
			// AsArray yields null for any non-array type, which makes the result Invalid. For an
			// array of String, the result is String.
			ConfigArrayType array = myObject.ResultType.AsArray();
			if (array == null)
				return ConfigType.Invalid;

			return array.Element;
		}
	}

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// The cast to int truncates toward zero, so 2.7 selects element 2 and -0.5 becomes 0,
		// which passes the bounds check below.
		int index = (int)myIndex.Evaluate(values, null).AsNumber;
		ConfigList list = myObject.Evaluate(values, null).Elements;
		// Valid indexes run from 0 to Count-1; for a three-element list, index 3 throws
		// IndexOutOfRange.
		if (index < 0 || index >= list.Count)
			throw ConfigException.IndexOutOfRange("ConfigExpression_ElementAccess.DoEvaluate", index, 0, list.Count);

		// With no target, the element from GetAt is passed back as is. Otherwise it is copied into
		// the caller's target, and that target is returned.
		if (equals == null)
			return list.GetAt(index);

		equals.CopyFrom(list.GetAt(index));
		return equals;
	}

	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		myObject.CollectCalls(values, res);
		myIndex.CollectCalls(values, res);
	}
	protected override bool Resolve()
	{
		return ExpressionHelper.ResolveAll(myObject, myIndex, null);
	}
	
	/// <summary>
	/// Prints the object, then the index wrapped in the writer's indexer delimiters.
	/// </summary>
	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		wr.Write(myObject, annotations);
		wr.WriteOpenIndexer();
		wr.Write(myIndex, annotations);
		wr.WriteCloseIndexer();
	}

	internal ElementAccessExpression(ConfigExpression obj, ConfigExpression index)
	{
		myObject = obj;
		myIndex = index;
	}
}
/// <summary>
/// Produces the string value of a named process environment variable and prints it back as $name.
/// </summary>
internal sealed class EnvironmentVariableExpression : ConfigExpression
{
	private readonly string myName;

	public override int Precedence => 14;

	public override void Validate(ErrorCollector verify)
	{
		// The existence check happens at validation time; an undefined variable is reported as an
		// Error, not a Warning.
		if (PlatformInfo.GetEnvironmentValue(myName) == null)
			verify.Add(ConfigMessageFactory.Create("Environment variable is not defined: " + myName, ConfigMessageKind.Error));
	}

	protected override ConfigType ComputeResultType { get { return ConfigType.String; } }

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
        // The variable is read again here, so the result reflects the environment at evaluation
        // time, not at validation time. A target is required because it is written to directly.
        equals.AsString = PlatformInfo.GetEnvironmentValue(myName);
		return equals;
	}
	/// <summary>
	/// Nothing is collected, since an environment lookup references no declarations.
	/// </summary>
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
	}
	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		// Writes a single '$' and then the raw name, with no quoting.
		wr.Write('$', 1);
		wr.Write(myName, false);
	}

	internal EnvironmentVariableExpression(string name)
	{
		myName = name;
	}
}
/// <summary>
/// Maps a list with "list =&gt; expr", producing one result per element, or filters it with "list
/// ?&gt; expr", keeping the elements whose predicate is true. Inside expr, "#" is bound to the
/// current element and "@" to its index.
/// </summary>
internal sealed class ForEachExpression : ConfigExpression
{
	private readonly ConfigExpression myList;
	private readonly ToggleState myMode;
	private readonly ConfigExpression myExpression;

	/// <summary>
	/// A map is constant when its body is; a filter is constant when its list is; any other mode
	/// counts as constant.
	/// </summary>
	public override bool IsConstant
	{
		get
		{
			if (myMode == ToggleState.InsertEach)
				return myExpression.IsConstant;

			return myMode != ToggleState.SelectEach || myList.IsConstant;
		}
	}
	/// <summary>
	/// Zero is the lowest precedence in this file, below every primary and unary form.
	/// </summary>
	public override int Precedence => 0;

	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		base.CollectNodes(point, res);

		myList.CollectNodes(point, res);
		myExpression.CollectNodes(point, res);
	}
	public override void Validate(ErrorCollector verify)
	{
		myList.Validate(verify);
		myExpression.Validate(verify);

        // Only the list's type is checked here; the body's type, including whether a filter
        // predicate is Bool, is not verified.
        var lType = myList.ResultType;
		if (lType.IsResolved && !lType.IsComposite)
			verify.Add(CompileErrors.NotArrayType(myList, lType));
	}

	protected override ConfigType ComputeResultType 
	{
		get
		{
			ConfigType type;
			switch (myMode)
			{
				// A map yields an array of the body's type; for example, a Number body gives an
				// array of Number. A read-only body type yields Invalid.
				case ToggleState.InsertEach:
					type = myExpression.ResultType;
					if (type.IsReadOnly)
						return ConfigType.Invalid;

					return type.ToArrayType();

				// A filter keeps the list's own type, because it returns a subset of the same
				// elements.
				case ToggleState.SelectEach:
					type = myList.ResultType;
					if (!type.IsComposite)
						return ConfigType.Invalid;

					return type;

				default:
					// An unknown mode is reported and null is returned in place of a type.
					TinmanException.ReportUnknownItem("ConfigExpression_ForEach.DoExpressionType", "ConfigExpression_ForEachOp", (int)myMode);
					return null;
			}
		}
	}

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// One scope table, built from the caller's values, serves every iteration; "#" and "@" are
		// added to it again on each pass.
		ConfigList list = myList.Evaluate(values, null).Elements;
		ConfigTable scope = new ConfigTable(values);
		// The target is reset to a fresh instance before items are appended, so this method needs
		// a non-null target.
		equals.NewInstance();

		switch (myMode)
		{
			case ToggleState.InsertEach:
				for (int j = 0; j < list.Count; j++)
				{
					scope.Add("#", list.GetAt(j));
					scope.Add("@", ConfigValue.NewNumber(j));
					// Each pass appends a new element and evaluates the body straight into it. A
					// two-element list therefore yields two results, computed with "@" equal to 0
					// and then 1.
					myExpression.Evaluate(scope, equals.Elements.AddNew());
				}
				break;

			case ToggleState.SelectEach:
				// A single Bool value is reused to hold the predicate result for every element.
				ConfigValue temp = ConfigType.Bool.NewValue();
				for (int i = 0; i < list.Count; i++)
				{
					ConfigValue item = list.GetAt(i);
					scope.Add("#", item);
					scope.Add("@", ConfigValue.NewNumber(i));
					myExpression.Evaluate(scope, temp);
					// Kept items are copied in their original order. For [1,2,3] with a predicate
					// that is true only for 2, the result is [2].
					if (temp.AsBool)
						equals.Elements.AddNew().CopyFrom(item);
				}
				break;

			default:
				TinmanException.ReportUnknownItem("ConfigExpression_ForEach.DoEvaluate", "ConfigExpression_ForEachOp", (int)myMode);
				return null;
		}

		return equals;
	}

	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		myList.CollectCalls(values, res);
		myExpression.CollectCalls(values, res);
	}
	protected override bool Resolve()
	{
		return ExpressionHelper.ResolveAll(myList, myExpression, null);
	}

	/// <summary>
	/// Prints "list =&gt; expr" or "list ?&gt; expr", with a space on each side of the operator.
	/// </summary>
	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		wr.Write(myList, annotations);
		wr.WriteSpace(true);
		switch (myMode)
		{
			case ToggleState.InsertEach: wr.Write("=>", false); break;
			case ToggleState.SelectEach: wr.Write("?>", false); break;
			default:
				TinmanException.ReportUnknownItem("ConfigExpression_ForEach.DoWriteSourceCode", "ConfigExpression_ForEachOp", (int)myMode);
				return;
		}
		wr.WriteSpace(true);
		wr.Write(myExpression, annotations);
	}

	internal ForEachExpression(ConfigExpression list, ConfigExpression expr, ToggleState mode)
	{
		myList = list;
		myExpression = expr;
		myMode = mode;
	}
}
/// <summary>
/// Refers to a named value, optionally qualified by a scope name, and prints it as scope::id.
/// </summary>
internal sealed class IdentifierExpression : ConfigExpression
{
	private readonly string myName;
	/// <summary>
	/// Re-entrancy flag. It is set while this node looks up its value, so a definition that reaches
	/// itself during the lookup throws InfiniteLoop instead of recursing.
	/// </summary>
	private bool myVisited;
	private readonly string myIn;
	private readonly IStringContainer myReader;

	/// <summary>
	/// Only unqualified identifiers, those without a scope name, count as constant.
	/// </summary>
	public override bool IsConstant => (myName == null);
	public override int Precedence => 14;

	/// <summary>
	/// Adds only the bare id, never the scope, and always succeeds; ConfigMemberAccessExpression
	/// builds dotted paths on top of this.
	/// </summary>
	public override bool TryGetIdentifier(IMatchTest<string> res = null)
	{
		if (res != null)
			res.Add(myIn);

		return true;
	}
	/// <summary>
	/// A resolution exception becomes a Warning. An unknown name becomes NameUnresolved, and a
	/// read-only type becomes TypeNotInferred; both messages use the qualified name.
	/// </summary>
	public override void Validate(ErrorCollector verify)
	{
		ConfigType type;
		try
		{
			type = ConfigResolver.ResolveType(myReader, myName, myIn);
		}
		catch (ConfigException ex)
		{
			verify.Add(ConfigMessageFactory.Create(ex.Message, ConfigMessageKind.Warning));
			return; 
		}

		if (type == null) 
		{
			verify.Add(CompileErrors.NameUnresolved(Location, ConfigContextExtensions.QualifiedName(myName, myIn)));
			return;
		}
		if (type.IsReadOnly)
			verify.Add(CompileErrors.TypeNotInferred(Location, ConfigContextExtensions.QualifiedName(myName, myIn)));
	}

	/// <summary>
	/// Uses the same resolution as Validate, but maps both an exception and a null result to
	/// Invalid. Read-only types are returned unchanged.
	/// </summary>
	protected override ConfigType ComputeResultType
	{
		get
		{
			ConfigType type;
			try
			{
				type = ConfigResolver.ResolveType(myReader, myName, myIn);
			}
			catch (ConfigException)
			{
				return ConfigType.Invalid;
			}

			if (type == null)
				return ConfigType.Invalid;

			return type;
		}
	}

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// The flag is cleared on each normal return and when a ConfigException passes through, so
		// later evaluations of this node are not treated as loops.
		if (myVisited)
			throw ConfigException.InfiniteLoop("ConfigExpression_Identifier.DoEvaluate", this);

		myVisited = true;
		try
		{
			IStringNode scope = values.GetSubset(myName);

			if (equals == null)
			{
				ConfigValue value = ConfigLookup.Lookup(scope, myIn, null);
				myVisited = false;
				return value;
			}

			equals.CopyFrom(ConfigLookup.Lookup(scope, myIn, null));
			myVisited = false;
			return equals;
		}
		catch (ConfigException)
		{
			myVisited = false;
			throw;
		}
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		VariableDeclaration value;
		// The declaration is looked up in the same scope that evaluation uses. An identifier
		// without a schema entry contributes nothing.
		if ((value = values.GetSubset(myName).GetSchema(myIn)) == null)
			return;

		res.Add(value);
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		if (myName != null)
		{
			wr.Write(myName, false);
			wr.Write("::", false);
		}
		wr.Write(myIn, false);
	}

	internal IdentifierExpression(IStringContainer reader, string scope, string id)
	{
		myName = scope;
		myIn = id;
		myReader = reader;
	}
}
/// <summary>
/// Holds a constant value; the flag makes it print in hexadecimal.
/// </summary>
internal sealed class HexLiteralExpression : ConfigExpression
{		
	private readonly bool myHex;
	private readonly ConfigValue myConst;

	public override bool IsNullLiteral => myConst.IsNull;
	public override int Precedence => 14;

	/// <summary>
	/// A container constant gets a generic message attached to "value".
	/// </summary>
	public override void Validate(ErrorCollector verify)
	{
		if (myConst.IsContainer)
			verify.AddFor("value", ConfigMessageFactory.Create(), this);
	}

	protected override ConfigType ComputeResultType { get { return myConst.ValueType; } }

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// Without a target, EmptyValue is returned; with one, the constant is copied into it.
		if (equals == null)
			return ConfigValue.EmptyValue;

		equals.CopyFrom(myConst);
		return equals;
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		if (myHex)
		{
			// The Hexadecimal setting goes into a new annotation scope that is popped right after
			// writing, so only this literal sees it. ResetScope and Pop must stay paired.
			annotations.ResetScope();
			annotations.SetBool("Hexadecimal", true);
		}

		wr.Write(myConst, annotations);

		if (myHex)
			annotations.Pop();
	}

	internal HexLiteralExpression(ConfigValue value, bool hex = false)
	{
		myConst = value;
		myHex = hex;
	}
}
/// <summary>
/// Evaluates obj.name or obj-&gt;name. During Resolve, Enum.Member is folded to a constant;
/// "length" on a composite gives the element count; "-&gt;" first configures a configurable object.
/// </summary>
internal sealed class ConfigMemberAccessExpression : ConfigExpression
{
	private readonly bool myDeref;
	/// <summary>
	/// Null until Resolve runs. The code treats a non-container value as a folded enum constant and
	/// a container value as ordinary member access.
	/// </summary>
	private ConfigValue myValue;
	/// <summary>
	/// Used once, in the first Resolve, and then cleared.
	/// </summary>
	private IResolver myResolver;
	/// <summary>
	/// Set when the object names an enum. If it remains set after resolving, the member was not
	/// found, and Validate reports MissingField against the enum.
	/// </summary>
	private EnumType myEnum;
	private readonly string myName;
	private readonly Point myPosition;
	private readonly ConfigExpression myObject;

	public override bool IsConstant => myObject.IsConstant;
	public override int Precedence => 14;

	/// <summary>
	/// Succeeds only when the whole object chain consists of identifiers; for A.B.C, res receives
	/// "A", "B" and "C" in that order.
	/// </summary>
	public override bool TryGetIdentifier(IMatchTest<string> res = null)
	{
		if (!myObject.TryGetIdentifier(res))
			return false;

		if (res != null)
			res.Add(myName);

		return true;
	}
	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		// The node itself is registered only after Resolve has set myValue; the object is always
		// visited.
		if (myValue != null)
			base.CollectNodes(point, res);

		myObject.CollectNodes(point, res);
	}
	public override void Validate(ErrorCollector verify)
	{
		// A folded enum constant has nothing left to validate.
		if (!myValue.IsContainer)
			return;

		if (myEnum != null)
		{
			verify.Add(CompileErrors.MissingField(myPosition, myName, myEnum));
			return;
		}

		myObject.Validate(verify);

		ConfigType oType = myObject.ResultType;
		if (!oType.IsResolved)
			return;

        // Any composite accepts "length" without a field lookup.
        if (oType.IsComposite && myName == "length")
            return;

		ClassType oStruct;

		if ((oStruct = oType.AsClass()) == null)
		{
			verify.Add(CompileErrors.NotClassType(myObject, oType));
			return;
		}

		if (oStruct.FindField(myName, true) == null)
			verify.Add(CompileErrors.MissingField(myPosition, myName, oType));
	}

	protected override ConfigType ComputeResultType
	{
		get
		{
			// A folded constant reports its own enum type. Otherwise the result is Number for
			// length, the field's resolved type for a class field, or Invalid.
			if ((myValue != null) && (!myValue.IsContainer))
				return myValue.ValueType;

			ConfigType oType = myObject.ResultType;
            if (oType.IsComposite && myName == "length")
                return ConfigType.Number;

            ClassType oStruct;
            VariableDeclaration value;

            if ((oStruct = oType.AsClass()) != null)
            {
                if ((value = oStruct.FindField(myName, true)) != null)
                    return value.ResolvedType;
            }

			return ConfigType.Invalid;
		}
	}

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// The folded constant path has the same contract as the literal: EmptyValue without a
		// target, and a copy of the constant with one.
		if (!myValue.IsContainer)
		{
			if (equals == null)
				return ConfigValue.EmptyValue;

			equals.CopyFrom(myValue);
			return equals;
		}

        ConfigValue objectValue = myObject.Evaluate(values, null);
		// Parse and archive errors raised while configuring are rethrown as a FunctionCallError
		// named Type.member.
		if (myDeref && objectValue.IsConfigurable)
		{
			try
			{
				objectValue = objectValue.Configure().ToConfig();
			}
			catch (ParseException ex)
			{
				throw createException("ConfigExpression_MemberAccess.DoEvaluate", equals, ex.Info);
			}
			catch (ArchiveIoException ex)
			{
				throw createException("ConfigExpression_MemberAccess.DoEvaluate", equals, ex.Info);
			}
		}

		// Without a target, the element count or the field is returned directly.
		if (equals == null)
		{
			// A null composite counts as empty: a null list has length 0, and a three-element list
			// has length 3.
			if ((objectValue.ValueType.IsComposite) && (myName == "length"))
				return ConfigValue.NewNumber(objectValue.IsNull ? 0 : objectValue.Elements.Count);
			return ConfigLookup.Lookup(objectValue.Fields, myName, null);
		}

        if((objectValue.ValueType.IsComposite)&&(myName == "length"))
            equals.AsNumber = (objectValue.IsNull ? 0 : objectValue.Elements.Count);
        else 
		    equals.CopyFrom(ConfigLookup.Lookup(objectValue.Fields, myName, null));
		return equals;
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		if (myValue.IsContainer)
			myObject.CollectCalls(values, res);
	}
	protected override bool Resolve()
	{
		// The object is always resolved. Enum folding is tried only on the first call, while
		// myValue is still null.
		bool value = ExpressionHelper.ResolveAll(myObject);

		if (myValue == null)
		{
			IResolver resolver = myResolver;
			myResolver = null;
			// If the object's FullName resolves to an enum that contains myName, myValue becomes
			// that enum's value with its number set to the member index; the member at index 2
			// gives AsNumber 2.
			if (TryGetIdentifier(null))
			{
				myEnum = EnumType.FromType(resolver.LookupSymbol(myObject.FullName));
				if (myEnum != null)
				{
					int index;
					if ((index = myEnum.IndexOf(myName, false)) >= 0)
					{
						try
						{
							(myValue = myEnum.NewValue()).AsNumber = index;
						}
						catch (ConfigException ex)
						{
							TinmanException.ReportImpossible("ConfigExpression_MemberAccess.DoResolve", ex);
							return false;
						}
						return true;
					}
				}
			}

			// When nothing folds, EmptyValue marks ordinary member access, and later Resolve calls
			// skip this block.
			myValue = ConfigValue.EmptyValue;
		}
		return value;
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
        string op = (myDeref ? "->" : ".");
		// Before resolution, or when the access was not folded, the source is printed as written.
		if ((myValue == null) || (myValue.IsContainer))
		{
            wr.Write(myObject, annotations).Write(op, false).Write(myName, false);
			return;
		}

		ConfigType myAnno = ConfigContextExtensions.GetExpectedType(annotations);

		// The enum type prefix is omitted when the surrounding context, such as an
		// ObjectExpression field, already expects that enum type; then only the member name is
		// printed.
		if ((myAnno == null) || (!myAnno.Equals(myValue.ValueType)))
			wr.Write(myValue.ValueType, annotations).Write(op, false);

		EnumMember field;

		try
		{
			// The member name is recovered from the stored index through the enum's GetMember.
			field = myValue.ValueType.AsEnum2().GetMember((int)myValue.AsNumber);
		}
		catch (ConfigException ex)
		{
			TinmanException.ReportImpossible("ConfigExpression_MemberAccess.DoWriteSourceCode", ex);
			return;
		}

		wr.Write(field.Name, false);
	}

	internal ConfigMemberAccessExpression(IResolver resolver, string name, Point position, ConfigExpression obj, bool deref)
	{
		myObject = obj;
		myName = name;
		myPosition = position;
		myResolver = resolver;
		myDeref = deref;
	}

	private ConfigException createException(string op, ConfigValue res, ErrorInfo info)
	{
		// The type name is taken from the target's type when a target exists, and otherwise from
		// this node's ResultType.
		return ConfigException.FunctionCallError(op, (res != null ? res.ValueType : ResultType).TypeName + "." + myName, info);
	}
}
/// <summary>
/// Builds an instance of a class from positional arguments or named field initializers. An optional
/// base expression fills the first field and is written as "base @ ...".
/// </summary>
internal sealed class ObjectExpression : ConfigExpression
{
	/// <summary>
	/// Positional arguments, matched to class fields by position.
	/// </summary>
	internal readonly ConfigExpression[] Elements;
	private readonly Point mySpan;
	/// <summary>
	/// Named initializers, matched to class fields by name. Their Owner is set to this node.
	/// </summary>
	private readonly VariableDeclaration[] myValues;
    /// <summary>
    /// When set, printing emits only the first positional argument.
    /// </summary>
    private readonly bool myAttribute;
	internal ConfigExpression Base;
	private readonly ClassType myClass;
	/// <summary>
	/// When set, the class name is omitted from the printed form.
	/// </summary>
	private readonly bool myConstruct;
	private readonly Point myPosition;
    
    public override int Precedence => 14;

	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		base.CollectNodes(point, res);

		if (Elements != null)
			foreach (ConfigExpression expr in Elements)
				expr.CollectNodes(point, res);

		if (myValues != null)
			foreach (VariableDeclaration value in myValues)
				value.CollectNodes(point, res);

        if (Base != null)
            Base.CollectNodes(point, res);
    }

	protected override ConfigType ComputeResultType
	{
		get { return myClass; }
	}

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
        // Without a target, EmptyValue is returned and nothing is built.
        if (equals == null)
            return ConfigValue.EmptyValue;
        
		equals.InitializeAs(myClass);

		if (Base != null)
			Base.Evaluate(values, ConfigLookup.Lookup(equals.Fields, myClass.GetFieldAt(0).Name, null));

		// Named initializers take priority: when myValues exists, Elements are not evaluated.
		if (myValues != null)
		{
			foreach (VariableDeclaration item in myValues)
			{
				item.Initializer.Evaluate(values, equals.GetChild(item.Name, false));
			}

			return equals;
		}

		if (Elements != null)
		{
			// With a base, positional arguments start at field 1. For fields (b, x, y) and
			// Elements [e0, e1], e0 fills x and e1 fills y.
			int offset = (Base == null ? 0 : 1);
			for (int i = 0; i < Elements.Length; i++)
				Elements[i].Evaluate(values, equals.GetChild(myClass.GetFieldAt(i + offset).Name, false));
            
			return equals;
		}

		// Reached only when neither list was supplied; the problem is reported and null is
		// returned.
		TinmanException.Report("ConfigExpression_Object.DoEvaluate", null);
		return null;
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		if (Base != null)
			Base.CollectCalls(values, res);

		if (myValues != null)
		{
			foreach (VariableDeclaration val in myValues)
				val.Initializer.CollectCalls(values, res);
		}

		if (Elements != null)
		{
			foreach (ConfigExpression parm in Elements)
				parm.CollectCalls(values, res);
		}
	}
	protected override bool Resolve()
	{
		// All children are resolved before any conversion, and the three results are combined, so
		// one failure makes the whole result false.
		bool value = ExpressionHelper.ResolveAll(Base);
		value &= ChildrenCheck<ConfigExpression>.ResolveAll(Elements);
		value &= ChildrenCheck<VariableDeclaration>.ResolveAll(myValues);
		
        // Conversions to field types need a resolved class. Unresolved classes leave the children
        // as parsed.
        if (myClass.IsResolved)
        {
            VariableDeclaration[] classValues = myClass.Fields;
            if ((classValues.Length != 0) && (Base != null))
                Base = classValues[0].ResolvedType.Convert(Base);
            
            int exprOffset = Base == null ? 0 : 1;
            if (Elements != null)
            {
                // Arguments beyond the field count are not converted. With three fields and a
                // base, only Elements[0] and Elements[1] are converted, into fields 1 and 2.
                for (int i = 0; (i < Elements.Length) && (i + exprOffset < classValues.Length); i++)
                    Elements[i] = classValues[i + exprOffset].ResolvedType.Convert(Elements[i]);
            }

            if (myValues != null)
            {
                foreach (VariableDeclaration item in myValues)
                {
                    VariableDeclaration fieldValue;
                    // A named initializer that matches no field keeps its initializer unconverted.
                    if ((fieldValue = myClass.FindField(item.Name, false)) != null)
                        item.initializer = fieldValue.ResolvedType.Convert(item.initializer);
                }
            }
        }
        
		return value;
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		if (myAttribute)
		{
			wr.Write(Elements[0], annotations);
			return;
		}
		
		if (Base != null)
		{
			// The base is printed against field 0's type, then followed by a newline when named
			// initializers follow, or a space otherwise.
			ConfigContextExtensions.WriteTyped(wr, Base, myClass.GetFieldAt(0).ResolvedType, annotations);
            
            if (myValues != null)
                wr.WriteNewLine();
			else
                wr.WriteSpace(true);

			wr.Write("@", false).WriteSpace(true);
		}

		if (Elements != null)
		{
			if (Base == null)
			{
				wr.ClearPrecedence().IncrementTab(1);
				if (!myConstruct)
				{
					wr.Write(myClass, annotations);
					if (Elements.Length != 0)
						wr.Write(":", false).WriteSpace(true);
				}
			}
			else
			{
				if (!myConstruct)
					wr.Write(myClass, annotations);
				wr.WriteSpace().IncrementTab(1);
			}
			
			// Children are printed at precedence 0 in a fresh annotation scope. Each child is
			// given its field's type as the expected type, or Invalid once it runs past the
			// fields.
			annotations.ResetScope();
			annotations.SetInt("Precedence", 0);

			for (int i = 0; i < Elements.Length; i++)
			{
				if (i > 0)
					wr.WriteSeparator(true).WriteSpace(true);

				int index2 = (Base == null) ? i : i + 1;
				VariableDeclaration firstValue = (index2 < myClass.FieldCount) ? myClass.GetFieldAt(index2) : null;
				
                ConfigContextExtensions.SetExpectedType(annotations, firstValue == null ? ConfigType.Invalid : firstValue.ResolvedType);
				wr.Write(Elements[i], annotations);
			}
			annotations.Pop();
			wr.WriteCloseIndexer().DecrementTab(1);

			return;
		}
		if (myValues != null)
		{
			if ((Base != null) || (!myConstruct))
				wr.Write(myClass, annotations);

			if (myValues.Length == 0)
			{
				wr.ClearPrecedence().WriteCloseIndexer();
				return;
			}

			wr.WriteNewLine().ClearPrecedence().IncrementTab(1);

			annotations.ResetScope();
			annotations.SetInt("Precedence", 0);

			// Names are padded to the longest one so that the "=" signs line up. With names "x"
			// and "width", "x" gets four padding spaces.
			int maxName = 0;
			foreach (VariableDeclaration val in myValues)
				maxName = MathUtil.Max(maxName, val.Name.Length);

			bool first2 = true;
			foreach (VariableDeclaration val in myValues)
			{
				if (!first2)
					wr.WriteSeparator(true);

				wr.WriteIndent(1).Write(val.Name, false);
				wr.Write(' ', maxName - val.Name.Length);
				wr.WriteSpace(false).Write("=", false).WriteSpace(true);

				VariableDeclaration classValue = myClass.FindField(val.Name, false);
				ConfigContextExtensions.SetExpectedType(annotations, (classValue == null) ? ConfigType.Invalid : classValue.ResolvedType);
				wr.Write(val.Initializer, annotations);

				first2 = false;
			}

			annotations.Pop();
            wr.DecrementTab(1).WriteIndent(1).WriteCloseIndexer();
		}
	}

	internal ObjectExpression(ClassType lhs, Point position, bool construct, VariableDeclaration[] values, ConfigExpression[] parm = null, bool atr = false)
	{
		myClass = lhs;
		myPosition = position;
		myConstruct = construct;
		myValues = values;
		Elements = parm;
        myAttribute = atr;
		// The span covers the first to the last positional argument, or falls back to the
		// construct position when there are none.
		mySpan = (parm == null || parm.Length == 0) ? position : Point.Between(Elements[0].Location.Start, Elements[Elements.Length - 1].Location.End);

        if (values != null)
			foreach (VariableDeclaration val in values)
				val.Owner = this;
	}
}
/// <summary>
/// A path literal written &lt;path&gt;. Relative paths are resolved against a base path.
/// </summary>
internal sealed class HeaderNameExpression : ConfigExpression
{
	private readonly FilePath myBase;
	private readonly string myPath;
	/// <summary>
	/// Null until Resolve succeeds; it stays null when FilePath.Create rejects the text, and
	/// Validate then reports a message.
	/// </summary>
	private FilePath mySettings;
    
	public override int Precedence => 14;

	public override void Validate(ErrorCollector verify)
	{
		if (mySettings == null)
			verify.Add(ConfigMessageFactory.Create());
	}

	protected override ConfigType ComputeResultType { get { return ConfigType.Path; } }

	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		// An unparsable path or a missing target gives EmptyValue.
		if (equals == null || mySettings == null)
			return ConfigValue.EmptyValue;

		equals.AsPath = mySettings;
		return equals;
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
	}
	protected override bool Resolve()
	{
		// Later Resolve calls return early once a path exists, so the combination runs only once.
		if (mySettings != null)
			return true;
		
		mySettings = FilePath.Create(myPath);
		if (mySettings == null) 
			return true;

		// Relative markers are recognised with both '/' and '\' separators, and the bare forms "."
		// and ".." count as relative too.
		if ((myPath == ".") || (myPath == "..") || myPath.StartsWith("./") || myPath.StartsWith("../") || myPath.StartsWith(@".\") || myPath.StartsWith(@"..\"))
		{
			mySettings = mySettings.Combine(myBase);
			if (mySettings.IsRooted)
			{
				// The trailing-separator state is remembered and passed to ExtendWith when
				// replacing the combined path with its parent directory.
				bool ext = mySettings.EndsWithSeparator;
				mySettings = mySettings.ParentDir.ExtendWith(ext);
			}
		}

		return true;
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		wr.Write("<" + myPath + ">", false);
	}

	internal HeaderNameExpression(string value, FilePath basePath)
	{
		myPath = value;
		myBase = basePath;
	}
}
/// <summary>
/// Applies prefix +, -, ! or ~. On numbers and bools these are the usual operators; on paths and
/// collections they have their own operations.
/// </summary>
internal sealed class ConfigUnaryExpression : ConfigExpression
{
	private readonly ConfigExpression myObject;
	private readonly Direction myOp;

	public override bool IsConstant => myObject.IsConstant;

	public override int Precedence
	{
        get
        {
            // Nested unary operators, such as the outer operator in -(-x), report -13 instead of
            // 13.
            if (!(myObject is ConfigUnaryExpression))
                return 13;
            return -13;
        }
    }

	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		base.CollectNodes(point, res);
		myObject.CollectNodes(point, res);
	}
	public override void Validate(ErrorCollector verify)
	{
		myObject.Validate(verify);
        // The operand must convert to this node's result type. For a Path operand the result is
        // also Path, so it passes.
        var type = ResultType;
		var oType = myObject.ResultType;
		if (oType.IsResolved && !oType.IsConvertibleTo(type, false))
			verify.Add(CompileErrors.InvalidValue(myObject, oType, type));
	}

	protected override ConfigType ComputeResultType
	{
		get
		{
			ConfigType type = myObject.ResultType;
			if (type.IsReadOnly)
				return ConfigType.Invalid;
				
			// + and - give Number, ! gives Bool, and ~ keeps a collection's own type. For Path
			// operands every operator yields Path. A read-only operand type yields Invalid.
			switch (myOp)
			{
				case Direction.Positive:
					if (!type.IsPath)
						return ConfigType.Number;
					return ConfigType.Path;

				case Direction.Negative:
					if (!type.IsPath)
						return ConfigType.Number;
					return ConfigType.Path;

				case Direction.Not:
					if (!type.IsPath)
						return ConfigType.Bool;
					return ConfigType.Path;

				case Direction.Ones:
					if (ConfigContextExtensions.IsCollection(type))
						return type;
					if (!type.IsPath)
						return ConfigType.Number;
					return ConfigType.Path;

				default:
					TinmanException.ReportUnknownItem("ConfigExpression_Unary.DoExpressionType", "ConfigExpression_UnaryOp", (int)myOp);
					return null;
			}
		}
	}

	/// <summary>
	/// Without a target, EmptyValue is returned.
	/// </summary>
	protected override ConfigValue EvaluateCore(IStringNode values, ConfigValue equals)
	{
		if (equals == null)
			return ConfigValue.EmptyValue;

		ConfigType nType;
		ConfigValue value = myObject.Evaluate(values, null);
		// The branch is chosen from the operand's static type, not from the type of the evaluated
		// value.
		nType = myObject.ResultType;

		switch (myOp)
		{
			case Direction.Ones:
				// On a collection, ~ rebuilds it through doOnes. On a path it calls Invert. On a
				// number it truncates to long and complements: 5 gives -6, and 2.9 gives -3. A
				// null path stays null here and in the cases below.
				if (ConfigContextExtensions.IsCollection(nType))
					doOnes(value, equals, 0);
				else if (nType.IsPath)
					equals.AsPath = (value.AsPath == null) ? null : value.AsPath.Invert();
				else
					equals.AsNumber = ~(long)value.AsNumber;

				break;

			case Direction.Negative:
				// On a path, - strips the suffix that follows '.'; on a number it negates.
				if (nType.IsPath)
					equals.AsPath = (value.AsPath == null) ? null : value.AsPath.StripSuffix('.');
				else
					equals.AsNumber = -value.AsNumber;

				break;

			case Direction.Not:
				// On a path, ! yields the extension as a new path; otherwise it negates the bool.
				if (nType.IsPath)
					equals.AsPath = (value.AsPath == null) ? null : FilePath.Create(value.AsPath.Extension);
				else
					equals.AsBool = !value.AsBool;

				break;

			// On a path, + yields its parent directory; on other types the value is copied
			// unchanged.
			case Direction.Positive:
				if (nType.IsPath)
				{
					if (value.AsPath == null)
						equals.AsPath = null;
					else
						equals.AsPath = value.AsPath.ParentDir;
				}
				else
					equals.CopyFrom(value);
				break;

			default:
				TinmanException.ReportUnknownItem("ConfigExpression_Unary.DoEvaluate", "ConfigExpression_UnaryOp", (int)myOp);
				return null;
		}

		return equals;
	}
	protected override void CollectFunctionCalls(IStringNode values, IIndexedList<VariableDeclaration> res)
	{
		myObject.CollectCalls(values, res);
	}
	protected override bool Resolve()
	{
		return ExpressionHelper.ResolveAll(myObject);
	}

	protected override void WriteSourceCore(CodeWriter wr, ScopedSettings annotations)
	{
		switch (myOp)
		{
			case Direction.Positive: wr.Write("+", false); break;
			case Direction.Negative: wr.Write("-", false); break;
			case Direction.Not: wr.Write("!", false); break;
			case Direction.Ones: wr.Write("~", false); break;
			default:
				TinmanException.ReportUnknownItem("ConfigExpression_Unary.DoWriteSourceCode", "ConfigExpression_UnaryOp", (int)myOp);
				return;
		}

		wr.Write(myObject, annotations);
	}

	internal ConfigUnaryExpression(Direction Op, ConfigExpression Expression)
	{
		myOp = Op;
		myObject = Expression;
	}

    /// <summary>
    /// A null value becomes NullValue. A scalar is wrapped into a one-element list of the target's
    /// type. A composite is gathered into an OrderedTreeSet and written back in that set's
    /// enumeration order. Bool and Number elements are compared as doubles, and all other elements
    /// as strings. The only call here passes mode 0.
    /// </summary>
    private static void doOnes(ConfigValue value, ConfigValue equals, int mode)
    {
        if (value.IsNull)
        {
            equals.CopyFrom(ConfigValue.NullValue);
            return;
        }

        ConfigList listTmp, listDest;
		
        if (!value.ValueType.IsComposite)
        {
            // The wrapper is built from a fresh value of the target's own type and then copied in,
            // so the result keeps the target's type.
            ConfigValue temp = equals.ValueType.NewValue().NewInstance();
            temp.Elements.AddNew().CopyFrom(value);
            equals.CopyFrom(temp);            
			return;
        }
        
        listTmp = value.Elements;
        listDest = equals.NewInstance().Elements;
        
        if (mode == 0)
        {
            ConfigType itemType = value.ValueType.GetArrayType().Element;
            if (ReferenceEquals(itemType, ConfigType.Bool) || ReferenceEquals(itemType, ConfigType.Number))
            {
                IMutableList<double> values = new OrderedTreeSet<double>(ArrayUtil.DoubleComparer, 12);
                
                for (int i = 0; i < listTmp.Count; i++)
                    values.Add(listTmp.GetAt(i).AsNumber);

                foreach (double number in values)
                    listDest.AddNew().AsNumber = number;
            }
            else
            {
                IMutableList<string> values2 = new OrderedTreeSet<string>(StringUtil.Comparer, 12);
                
                for (int i = 0; i < listTmp.Count; i++)
                    values2.Add(listTmp.GetAt(i).AsString);
                
                foreach (string item in values2)
                    listDest.AddNew().AsString = item;
            }
        }
    }
}
/// <summary>
/// Base for named declarations: it holds a name, a declared type, a source span and an owner.
/// </summary>
internal abstract class NamedMember : SyntaxNode
{
	[Expression]
	protected internal object Owner;
	protected internal ConfigType declaredType;
	private readonly string myName;
	internal readonly Point SourceSpan;
	
	protected NamedMember(string name, ConfigType value, Point tok)
	{
		myName = name;
		declaredType = value;
		SourceSpan = tok;
	}

	public ConfigType ExplicitType => Owner as ConfigType ?? ResolvedType;
    public string Name => myName;
    /// <summary>
    /// A null declared type reads as Invalid. A nullable type is simplified on first read, and the
    /// simpler type replaces the stored one.
    /// </summary>
    public virtual ConfigType ResolvedType 
	{
		get
		{
			if (declaredType == null)
				return ConfigType.Invalid;

			if (declaredType.IsNullable)
				declaredType = declaredType.Simplify();

			return declaredType;
		}
	}

	public override void CollectNodes(Point point, IMatchTest<ConfigNode> res)
	{
		// Members whose resolved type is read-only are not registered as nodes.
		if (!ResolvedType.IsReadOnly)
			base.CollectNodes(point, res);
	}
	
	protected override bool Resolve()
	{
		if (declaredType == null || !declaredType.IsNullable)
			return true;

		ConfigType type;
		// Resolution fails only when simplifying still leaves a nullable type; in that case the
		// stored type is kept.
		if ((type = declaredType.Simplify()).IsNullable)
			return false;

		declaredType = type;
		return true;
	}
}
