/*
 * Reads the attributes on a symbol node and reduces them to shader facts: role, pipeline stage
 * index, binding slot, semantic category, system value, order, length and condition. The
 * constructor walks each attribute in turn. It first lets a configuration class, stage struct or
 * public static method claim its role attributes, then handles the shared attributes and throws a
 * not-supported exception for any other name. If the role is still zero after that, it is inferred
 * from the symbol's kind, modifiers and initializer. Validate then rejects attribute combinations
 * that the resulting role forbids.
 */
using System;

sealed class SemanticInfo<T0> where T0 : SymbolNode
{
	public readonly Attributes Kind;
	public readonly string Condition;
	public readonly ShaderRole Stage;
	/// <summary>
	/// Set by ShaderResources, by the five semantic attributes and by a two-argument System.
	/// Whichever of these comes last wins.
	/// </summary>
	public readonly int Binding;
	public readonly Expression LengthArg;
	public readonly T0 Source;
	/// <summary>
	/// Stays int.MaxValue unless an Order attribute is present, and Validate uses that value to
	/// detect that no order was given.
	/// </summary>
	public readonly int Order;
	/// <summary>
	/// 1 to 6 for the compute, geometry, pixel, tessellate-patch, tessellate-vertex and vertex
	/// shader attributes, and 0 otherwise.
	/// </summary>
	public readonly int PipelineIndex;
	public readonly ShaderSystemValue SystemValue;
	public readonly Direction2 Category;
	public SemanticInfo(T0 source)
	{
		Attributes kind = Attributes.None;
		ShaderRole stage = ShaderRole.None;
		Expression lengthArg = null;
		int order = int.MaxValue;
		int pipelineIndex = 0;
		ShaderSystemValue systemValue = ShaderSystemValue.None;
		Direction2 category = Direction2.None;
		int binding = 0;
		string condition = null;
		
		// A source that is not an IGroupConverter keeps every default, including no inferred role.
		if ( source is IGroupConverter groups )
		{
			for ( int i = 0; i < groups.Groups.Length; i++ )
			{
				var attribute = groups.Groups.GetAt(i);
				var qualifiedName = attribute.AttributeType.FullName;
				var name = qualifiedName.ToString();
				ShaderRole role;
				// The three shape tests are exclusive branches, so each source gets at most one
				// set of role attributes.
				if ( SemanticInfo<T0>.IsConfigurationClass(source) )
				{
					switch ( name )
					{
						case "Configuration": role = ShaderRole.Configuration; break;
						case "ConstantBuffer": role = ShaderRole.ConstantBuffer; break;
						case "ShaderResources": role = ShaderRole.ShaderResources; break;
						default: role = ShaderRole.None; break;
					}
					// A one-argument ShaderResources takes that argument as its binding, and it
					// must be an integer literal.
					if ( role == ShaderRole.ShaderResources && attribute.Arguments.Length == 1 )
					{
						binding = ReadLastIntArgument(attribute);
					}
					if ( role != ShaderRole.None )
					{
						stage = role;
						// A recognised role attribute skips the shared switch. An unrecognised one
						// falls through to it, where an unknown name throws.
						continue;
					}
				}
				else if ( IsStageStruct(source) )
				{
					switch ( name )
					{
						case "StageInOut": role = ShaderRole.StageInOut; break;
						case "Stage": role = ShaderRole.Stage; break;
						default: role = ShaderRole.None; break;
					}
					if ( role != ShaderRole.None )
					{
						stage = role;
						continue;
					}
				}
				else if ( SemanticInfo<T0>.IsShaderMethod(source, true) )
				{
					int stageIndex;
					switch ( name )
					{
						case "ComputeShader": stageIndex = 1; break;
						case "GeometryShader": stageIndex = 2; break;
						case "PixelShader": stageIndex = 3; break;
						case "TessellatePatchShader": stageIndex = 4; break;
						case "TessellateVertexShader": stageIndex = 5; break;
						case "VertexShader": stageIndex = 6; break;
						default: stageIndex = 0; break;
					}
					if ( stageIndex != 0 )
					{
						pipelineIndex = stageIndex;
						// A shader stage attribute must be the method's only attribute. A second
						// attribute of any kind makes the method unsupported.
						if ( groups.Groups.Length != 1 ) { throw ShaderGeneratorBase.CreateNotSupported(source); }
						continue;
					}
				}

				switch ( name )
				{
					case "Pure": break;
					case "UsedImplicitly": break;
					// With no arguments the binding becomes 0. Otherwise the last argument must be
					// an integer literal, so Color(2) yields binding 2.
					case "Color": category = Direction2.Color; binding = attribute.Arguments.Length == 0 ? 0 : ReadLastIntArgument(attribute); break;
					case "Normal": category = Direction2.Normal; binding = attribute.Arguments.Length == 0 ? 0 : ReadLastIntArgument(attribute); break;
					case "Position": category = Direction2.Position; binding = attribute.Arguments.Length == 0 ? 0 : ReadLastIntArgument(attribute); break;
					case "Tangent": category = Direction2.Tangent; binding = attribute.Arguments.Length == 0 ? 0 : ReadLastIntArgument(attribute); break;
					case "TexCoord": category = Direction2.TexCoord; binding = attribute.Arguments.Length == 0 ? 0 : ReadLastIntArgument(attribute); break;
					case "Order": order = ReadLastIntArgument(attribute); break;
					// Stored as the unevaluated first argument expression.
					case "Length": lengthArg = attribute.Arguments.GetAt(0); break;
					case "With":
						// The first argument must be a member access, or the cast throws. Its
						// member name must parse as a nonzero Attributes value: a name ending in
						// Linear gives Linear.
						if ( Enum.TryParse(((MemberAccessExpression)attribute.Arguments.GetAt(0)).Name.SymbolName.DisplayText, out kind) &&
						 	 kind != 0 ) { break; }
						throw ShaderGeneratorBase.CreateNotSupported(source);
					case "System":
						if ( Enum.TryParse(((MemberAccessExpression)attribute.Arguments.GetAt(0)).Name.SymbolName.DisplayText, out systemValue) &&
						 	 systemValue != 0 )
						{
						 	// With one argument no binding is read. A second argument becomes the
						 	// binding.
						 	if ( attribute.Arguments.Length != 2 ) { break; }
						 	binding = ReadLastIntArgument(attribute);
						}
						else { throw ShaderGeneratorBase.CreateNotSupported(source); }
						break;
					case "If": condition = AttributeArgumentExtensions.ReadStringArgument((IRuleSetSource)attribute, 0); break;
					default: throw ShaderGeneratorBase.CreateNotSupported(source);
				}
			}
			// Role inference runs only when no role attribute matched.
			if ( stage == 0 )
			{
				// Public sealed class with default layout and exactly one base type named GpuCode.
				if ( source is ClassSymbol cls && cls.Modifiers == (RenderFlags.Sealed | RenderFlags.Public) &&
					 cls.Layout == TypeLayout.Default && cls.BaseTypes.Length == 1 &&
					 cls.BaseTypes.GetAt(0).FullName.ToString() == "GpuCode" )
				{
					stage = ShaderRole.GpuCode;
				}
				else if ( source is ConstantMember constant && (constant.Modifiers & ~RenderFlags.Public) == 0 && constant.Initializer.Value is LiteralExpression )
				{
					stage = ShaderRole.Constant;
				}
				else if ( source is StructField field )
				{
					// For fields, public is ignored. Static readonly with an initializer is a
					// constant, and static without one is a resource. Static with an initializer
					// but not readonly throws. A plain public instance field without an
					// initializer is a stage field, and any other modifier set leaves the role
					// zero.
					if ( (field.Modifiers & ~RenderFlags.Public) == (RenderFlags.Static | RenderFlags.ReadOnly) && field.Initializer.Value != null )
					{
						stage = ShaderRole.Constant;
					}
					else if ( (field.Modifiers & ~RenderFlags.Public) == RenderFlags.Static )
					{
						if ( field.Initializer.Value == null ) { stage = ShaderRole.Resource; } else { throw ShaderGeneratorBase.CreateNotSupported(field); }
					}
					else if ( field.Modifiers == RenderFlags.Public )
					{
						if ( field.Initializer.Value == null ) { stage = ShaderRole.StageField; } else { throw ShaderGeneratorBase.CreateNotSupported(field); }
					}
				}
				else if ( IsShaderMethod(source, false) )
				{
					stage = ShaderRole.Function;
				}
			}
		}

		Kind = kind;
		Condition = condition;
		Stage = stage;
		LengthArg = lengthArg;
		Source = source;
		Order = order;
		PipelineIndex = pipelineIndex;
		SystemValue = systemValue;
		Category = category;
		Binding = binding;
		// Must run last, since it reads the assigned fields.
		this.Validate();
	}
	[HotPath]
	private static bool IsConfigurationClass(SymbolNode symbol)
	{
		// Modifiers must be exactly static and public, nothing more.
		return symbol is ClassSymbol cls && cls.Modifiers == (RenderFlags.Static | RenderFlags.Public) && cls.Layout == TypeLayout.Default;
	}
	[HotPath]
	private static bool IsStageStruct(SymbolNode symbol)
	{
		// Relies on enum order: any layout value below Default qualifies.
		return symbol is ClassSymbol cls && cls.Modifiers == RenderFlags.Public && cls.Layout < TypeLayout.Default;
	}
	[HotPath]
	private static bool IsShaderMethod(SymbolNode symbol, bool requirePublic)
	{
		// Apart from public, the modifiers must be exactly static. With requirePublic, the public
		// bit is also required.
		return symbol is OverloadCandidate method && (method.Modifiers & ~RenderFlags.Public) == RenderFlags.Static &&
			(!requirePublic || (method.Modifiers & RenderFlags.Public) != 0);
	}
	[HotPath]
	private static int ReadLastIntArgument(AttributeSymbol attribute)
	{
		// The last argument must be an integer literal. Anything else, such as a named constant,
		// throws.
		if ( attribute.Arguments.GetAt(attribute.Arguments.Length - 1) is LiteralExpression literal && literal.Literal is IntegerLiteral number )
		{
			return (int)number.Value;
		}
		throw ShaderGeneratorBase.CreateNotSupported(attribute);
	}
	private void Validate()
	{
		if ( Stage == ShaderRole.Constant )
		{	
			// Constants allow only Binding and Condition, so any With, Length, Order, System or
			// semantic attribute is rejected.
			if ( Kind != 0 || LengthArg != null || Order != int.MaxValue ||
				 SystemValue != 0 || Category != 0 ) { throw ShaderGeneratorBase.CreateNotSupported(Source); }
		}
		else if ( Stage == ShaderRole.StageField )
		{
			// && binds tighter than ||. A stage field may not have both a system value and a
			// category, and with neither it may not carry an Order.
			if ( SystemValue != 0 && Category != 0 || SystemValue == 0 && Category == 0 &&
				 Order != int.MaxValue ) { throw ShaderGeneratorBase.CreateNotSupported(Source); }
		}
		else if ( Stage == ShaderRole.Resource )
		{
			// Resources take no system value and no semantic category.
			if ( SystemValue != 0 || Category != 0 ) { throw ShaderGeneratorBase.CreateNotSupported(Source); }
		}
	}
}
