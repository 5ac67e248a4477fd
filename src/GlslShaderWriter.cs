/*
 * Translates a parsed shader syntax tree into GLSL text for desktop core and ES targets. The Visit
 * overrides rewrite gx-prefixed built-ins and HLSL-style calls and types into GLSL. Call rewrites
 * build GLSL source text, parse it, splice the result in place of the original node and visit the
 * replacement. Each WriteStage override emits the user's entry function, its interface blocks and
 * a generated main that feeds GLSL built-ins and block members into that function and copies its
 * result back out. Private feature flags are cleared by BeginFunction, set while a stage is
 * written, and later read by GetRegisterSuffix to build the #version line and extension
 * directives.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Relies on the base ShaderCodeWriter for traversal and for the Writer, RootNode, AddInclude and
/// CompareFields helpers. It overrides the hooks that decide GLSL keywords, type names, resource
/// declarations and stage wiring.
/// </summary>
internal sealed class GlslShaderWriter : ShaderCodeWriter
{
    /// <summary>
    /// Codes compared with a stage's Input, Output and Domain values. Each code picks the matching
    /// GLSL primitive or domain keyword, and any other value falls through to a default branch.
    /// </summary>
    private const int PrimitiveLines = 4;
    private const int PrimitiveQuads = 7;
    private const int PrimitiveTriangles = 8;

    /// <summary>
    /// Codes compared with a tessellation evaluation stage's Partitioning value. Any value not
    /// listed here leaves the spacing keyword out of the layout line.
    /// </summary>
    private const int SpacingEqual = 2;
    private const int SpacingFractionalEven = 3;
    private const int SpacingFractionalOdd = 5;

    /// <summary>
    /// Codes compared with a tessellation evaluation stage's Winding value. Each one maps to the
    /// text appended after the spacing keyword in the input layout.
    /// </summary>
    private const int WindingClockwise = 0;
    private const int WindingCounterClockwise = 1;
    private const int WindingPoints = 6;

    /// <summary>
    /// Feature flags for the function being emitted. BeginFunction resets all six, so a stage
    /// writer must set its own flag after calling BeginFunction or EmitFunction, or the reset wipes
    /// it out.
    /// </summary>
    private bool m_computeShader;
    private bool m_extDepth;
    private bool m_geometryShader;
    private bool m_sampleShading;
    private bool m_storageBuffer;
    private bool m_tessellationShader;
    /// <summary>
    /// Holds the binding index for the next storage buffer. EmitBufferRegister sets it and
    /// WriteResourceField post-increments it, so buffers declared after one register call get
    /// consecutive bindings, for example 3 and then 4.
    /// </summary>
    private int m_nextBinding;

    /// <summary>
    /// Passes ".glsl" to the base class as this writer's file extension.
    /// </summary>
    public GlslShaderWriter()
        : base(".glsl")
    {
    }


    /// <summary>
    /// Rewrites a call into GLSL by building replacement source text. If text was built, it is
    /// parsed, attached to the call's parent under the call's role, and visited in its place. If no
    /// text was built, the call goes to the base visitor unchanged. Any gx-prefixed name that is
    /// not listed below throws.
    /// </summary>
    public override void Visit(InvocationExpression a, object b)
    {
        // Stays null when the call is to be emitted as written, as happens for gxFace or for a
        // name that is not gx-prefixed and is not mapped below.
        string expression = null;

        // Only calls made through a plain name are rewritten; every other kind of call target goes
        // straight to the base visitor.
        var function = a.Target as NamedCallExpression;

        if (function != null)
        {
            if (function.SymbolName.DisplayText.StartsWith("gx"))
            {
                switch (function.SymbolName.DisplayText)
                {
                // Left as written, so the call resolves to the gxFace helper that GetExtraRoot
                // writes into GpuX.glsl.
                case "gxFace":
                    break;

                // The call gxAtomicAdd(dest, value, old) becomes ((old)=atomicAdd(dest,value)), so
                // the previous value lands in the third argument.
                case "gxAtomicAdd":
                    expression = string.Format("(({0})=atomicAdd({1},{2}))",
                                   a.Arguments.GetAt(2).Expression,
                                   a.Arguments.GetAt(0).Expression,
                                   a.Arguments.GetAt(1));
                    break;

                // Wraps the component-wise comparison in all() so that vector operands give a
                // single bool.
                case "gxEqual":
                    expression = string.Format("all(({0})==({1}))",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1));
                    break;

                // Stores imageSize of the first argument into the second, using the same
                // assign-inside-parentheses form as gxAtomicAdd.
                case "gxSizeOf":
                    expression = string.Format("(({0})=imageSize({1}))",
                                   a.Arguments.GetAt(1).Expression,
                                   a.Arguments.GetAt(0));
                    break;

                // Stores the .x of textureSize(texture, level) into the third argument.
                case "gxSizeOfLevel":
                    expression = string.Format("(({0})=textureSize({1},{2}).x)",
                                   a.Arguments.GetAt(2).Expression,
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1));
                    break;

                // Drops the stream argument, so gxStreamAppend(stream, v) becomes
                // gxStreamAppend(v). This matches the one-parameter helper that the geometry stage
                // writer declares. A call with any other argument count stays unchanged.
                case "gxStreamAppend":
                    if (a.Arguments.Length == 2)
                        expression = string.Format("gxStreamAppend({0})",
                                       a.Arguments.GetAt(1).Expression);

                    break;

                // Drops the lone stream argument so the call matches the parameterless
                // gxStreamReset helper defined by the geometry stage writer.
                case "gxStreamReset":
                    if (a.Arguments.Length == 1)
                        expression = "gxStreamReset()";

                    break;

                case "gxSync":
                    expression = "barrier()";
                    break;

                // TEXTURE_2D resources are declared as sampler2DArray in WriteResourceField, so
                // plain 2D sampling passes layer 0 in the third coordinate. GetSwizzle then trims
                // the vec4 result down to the texture's element type.
                case "gxTexture2D":
                    expression = string.Format("texture({0},vec3({1},0)){2}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1), GetSwizzle(a));
                    break;

                // Argument 2 supplies the coordinates and argument 1 supplies the layer. For
                // example, gxTexture2DArray(t, 5, uv) becomes texture(t,vec3(uv,5)) plus the
                // element swizzle.
                case "gxTexture2DArray":
                    expression = string.Format("texture({0},vec3({1},{2})){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(2),
                                   a.Arguments.GetAt(1), GetSwizzle(a));
                    break;

                // Uses the same argument order as gxTexture2DArray, with argument 3 passed as the
                // explicit level of detail.
                case "gxTexture2DArrayLod":
                    expression = string.Format("textureLod({0},vec3({1},{2}),{3}){4}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(2),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(3), GetSwizzle(a));
                    break;

                // Reads a writable image at integer coordinates through imageLoad. GetSwizzle
                // narrows the result in the same way as for sampled textures.
                case "gxTexture2DGet":
                    expression = string.Format("imageLoad({0},{1}){2}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1), GetSwizzle(a));
                    break;

                case "gxTexture2DLod":
                    expression = string.Format("textureLod({0},vec3({1},0),{2}){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                // Writes argument 2 into the image at the coordinates in argument 1.
                case "gxTexture2DSet":
                    expression = string.Format("imageStore({0},{1},{2}){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                case "gxTextureCube":
                    expression = string.Format("texture({0},{1}){2}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1), GetSwizzle(a));
                    break;

                case "gxTextureCubeLod":
                    expression = string.Format("textureLod({0},{1},{2}){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                // The plural forms take an array of textures: argument 1 indexes the array and the
                // remaining arguments shift up by one. GetSwizzle looks through the array to find
                // the element type.
                case "gxTextures2D":
                    expression = string.Format("texture(({0})[{1}],vec3({2},0)){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                // Uses the layer and coordinate order of gxTexture2DArray, shifted by the index
                // argument. For example, (ts, i, 5, uv) becomes texture((ts)[i],vec3(uv,5)).
                case "gxTextures2DArray":
                    expression = string.Format("texture(({0})[{1}],vec3({2},{3})){4}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(3),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                case "gxTextures2DArrayLod":
                    expression = string.Format("textureLod(({0})[{1}],vec3({2},{3}),{4}){5}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(3),
                                   a.Arguments.GetAt(2),
                                   a.Arguments.GetAt(4), GetSwizzle(a));
                    break;

                case "gxTextures2DLod":
                    expression = string.Format("textureLod(({0})[{1}],vec3({2},0),{3}){4}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2),
                                   a.Arguments.GetAt(3), GetSwizzle(a));
                    break;

                case "gxTexturesCube":
                    expression = string.Format("texture(({0})[{1}],{2}){3}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2), GetSwizzle(a));
                    break;

                case "gxTexturesCubeLod":
                    expression = string.Format("textureLod(({0})[{1}],{2},{3}){4}",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2),
                                   a.Arguments.GetAt(3), GetSwizzle(a));
                    break;

                case "gxToFloat":
                    expression = string.Format("float({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToFloat2":
                    expression = string.Format("vec2({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToFloat2x2ColumnMajor":
                    // Cuts the function name off the call's text and keeps the parenthesised
                    // argument list. Because GLSL matrix constructors take columns, column-major
                    // arguments pass through unchanged.
                    expression = "mat2" + a.ToString().Substring(function.SymbolName.DisplayText.Length);
                    break;

                // With two row vectors, the vectors are built into columns and then transposed.
                // With four scalars, they are reordered into column order, so (a,b,c,d) given by
                // rows becomes mat2(a,c,b,d).
                case "gxToFloat2x2RowMajor":
                    if (a.Arguments.Length == 2)
                        expression = "transpose(mat2" + a.ToString().Substring(function.SymbolName.DisplayText.Length) + ")";
                    else
                        expression = string.Format("mat2({0},{1},{2},{3})",
                                       a.Arguments.GetAt(0),
                                       a.Arguments.GetAt(2),
                                       a.Arguments.GetAt(1),
                                       a.Arguments.GetAt(3));
                    break;

                case "gxToFloat3":
                    expression = string.Format("vec3({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToFloat3x3ColumnMajor":
                    expression = "mat3" + a.ToString().Substring(function.SymbolName.DisplayText.Length);
                    break;

                case "gxToFloat3x3RowMajor":
                    // Nine scalars given row by row are regrouped into columns. Column j takes
                    // arguments j, j+3 and j+6, so the first column is (a0,a3,a6).
                    if (a.Arguments.Length == 3)
                        expression = "transpose(mat3" + a.ToString().Substring(function.SymbolName.DisplayText.Length) + ")";
                    else
                        expression = string.Format("mat3({0},{1},{2},{3},{4},{5},{6},{7},{8})",
                                       a.Arguments.GetAt(0),
                                       a.Arguments.GetAt(3),
                                       a.Arguments.GetAt(6),
                                       a.Arguments.GetAt(1),
                                       a.Arguments.GetAt(4),
                                       a.Arguments.GetAt(7),
                                       a.Arguments.GetAt(2),
                                       a.Arguments.GetAt(5),
                                       a.Arguments.GetAt(8));
                    break;

                case "gxToFloat3x4ColumnMajor":
                    // float3x4 maps to GLSL mat4x3 here and in Visit(ValueTypeNode), so its
                    // argument list is reused in the same way as for the square column-major
                    // forms.
                    expression = "mat4x3" + a.ToString().Substring(function.SymbolName.DisplayText.Length);
                    break;

                case "gxToFloat3x4RowMajor":
                    // Twelve scalars given as three rows of four are regrouped into four columns
                    // of three. Column j takes arguments j, j+4 and j+8.
                    if (a.Arguments.Length == 3)
                        expression = "transpose(mat3x4" + a.ToString().Substring(function.SymbolName.DisplayText.Length) + ")";
                    else
                        expression = string.Format("mat4x3({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11})",
                                       a.Arguments.GetAt(0),
                                       a.Arguments.GetAt(4),
                                       a.Arguments.GetAt(8),
                                       a.Arguments.GetAt(1),
                                       a.Arguments.GetAt(5),
                                       a.Arguments.GetAt(9),
                                       a.Arguments.GetAt(2),
                                       a.Arguments.GetAt(6),
                                       a.Arguments.GetAt(10),
                                       a.Arguments.GetAt(3),
                                       a.Arguments.GetAt(7),
                                       a.Arguments.GetAt(11));
                    break;

                case "gxToFloat4x4ColumnMajor":
                    expression = "mat4" + a.ToString().Substring(function.SymbolName.DisplayText.Length);
                    break;

                // Sixteen scalars given row by row are regrouped into columns. Column j takes
                // arguments j, j+4, j+8 and j+12.
                case "gxToFloat4x4RowMajor":
                    if (a.Arguments.Length == 4)
                        expression = "transpose(mat4" + a.ToString().Substring(function.SymbolName.DisplayText.Length) + ")";
                    else
                        expression = string.Format("mat4({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15})",
                                       a.Arguments.GetAt(0),
                                       a.Arguments.GetAt(4),
                                       a.Arguments.GetAt(8),
                                       a.Arguments.GetAt(12),
                                       a.Arguments.GetAt(1),
                                       a.Arguments.GetAt(5),
                                       a.Arguments.GetAt(9),
                                       a.Arguments.GetAt(13),
                                       a.Arguments.GetAt(2),
                                       a.Arguments.GetAt(6),
                                       a.Arguments.GetAt(10),
                                       a.Arguments.GetAt(14),
                                       a.Arguments.GetAt(3),
                                       a.Arguments.GetAt(7),
                                       a.Arguments.GetAt(11),
                                       a.Arguments.GetAt(15));
                    break;

                case "gxToFloat4":
                    expression = string.Format("vec4({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToInt2":
                    expression = string.Format("ivec2({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToInt3":
                    expression = string.Format("ivec3({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "gxToInt4":
                    expression = string.Format("ivec4({0})",
                                   a.Arguments.GetAt(0));
                    break;

                // A gx prefix marks a reserved built-in, so an unlisted gx name is reported rather
                // than passed through to the output.
                default:
                    throw CreateNotSupportedWithDetail(a, "Unknown built-in function.");
                }
            }
            else
            {
                // HLSL-style intrinsics with a different GLSL name or argument form are rewritten
                // here. Any other name has no case, so it keeps a null expression and is emitted
                // unchanged.
                switch (function.SymbolName.DisplayText)
                {
                case "atan2":
                    expression = string.Format("atan({0},{1})",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1));
                    break;

                case "ddx":
                    expression = string.Format("dFdx({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "ddy":
                    expression = string.Format("dFdy({0})",
                                   a.Arguments.GetAt(0));
                    break;

                case "fmod":
                    expression = string.Format("mod({0},{1})",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1));
                    break;

                case "lerp":
                    expression = string.Format("mix({0},{1},{2})",
                                   a.Arguments.GetAt(0),
                                   a.Arguments.GetAt(1),
                                   a.Arguments.GetAt(2));
                    break;

                // Becomes the GLSL * operator with both operands in parentheses, so operator
                // precedence inside the arguments cannot regroup the product.
                case "mul":
                    expression = "((" + a.Arguments.GetAt(0).ToString() + ")*(" + a.Arguments.GetAt(1).ToString() + "))";
                    break;

                // Rewrites saturate as a clamp to the range 0.0 to 1.0 with float literals.
                case "saturate":
                    expression = string.Format("clamp({0},0.0,1.0)",
                                   a.Arguments.GetAt(0));
                    break;
                }
            }
        }

        // Parsing the rewritten text and visiting it means nested gx calls inside the arguments
        // are translated in turn, because they are part of the new subtree.
        if (expression != null)
            Expression.Parse(expression).Attach(((SymbolNode)a).Parent, a.Role).Accept(this, b);
        else
            base.Visit(a, b);
    }

    /// <summary>
    /// Marks the storage-buffer feature when a field whose type name begins with ARRAY or BUFFER is
    /// accessed. GetRegisterSuffix reads that mark for desktop targets. The flag is reset whenever
    /// BeginFunction runs.
    /// </summary>
    public override void Visit(MemberAccessExpression node, object context)
    {
        // A function that uses a storage buffer needs the storage-buffer extension.
        var type = (node.Node as StructField)?.Type as ValueTypeNode;
        if (type != null && (type.Name.ToString().StartsWith("ARRAY") || type.Name.ToString().StartsWith("BUFFER")))
            m_storageBuffer = true;

        base.Visit(node, context);
    }

    /// <summary>
    /// Writes casts to predefined types in constructor form, so a cast of x to float is written
    /// float(x). Other casts are handled by the base visitor.
    /// </summary>
    public override void Visit(CastExpression node, object context)
    {
        if (node.Type is PredefinedType)
        {
            node.Type.Accept(this, null);
            Writer.OpenParen();
            node.Expression2.Accept(this, null);
            Writer.Close();
        }
        else
        {
            base.Visit(node, context);
        }
    }

    /// <summary>
    /// Replaces the discard built-ins, which are used as statements, with GLSL statement text. That
    /// text is attached in place of the original node and visited.
    /// </summary>
    public override void Visit(ExpressionStatement node, object context)
    {
        var call = node.Expression as InvocationExpression;

        if (call != null)
        {
            var function = call.Target as NamedCallExpression;

            if (function != null)
            {
                switch (function.SymbolName.DisplayText)
                {
                case "gxDiscard":
                    Statement.Create("discard;").AttachTo(node).Accept(this, null);
                    return;

                case "gxDiscardIf":
                    Statement.Create(string.Format("if ({0}) discard;", call.Arguments.GetAt(0)))
                        .AttachTo(node).Accept(this, null);
                    return;

                // Discards when the argument is negative. The comparison literal is written as 0f
                // and parsed by Statement.Create before it is visited.
                case "gxDiscardNegative":
                    Statement.Create(string.Format("if (({0}) < 0f) discard;", call.Arguments.GetAt(0)))
                        .AttachTo(node).Accept(this, null);
                    return;
                }
            }
        }

        base.Visit(node, context);
    }

    /// <summary>
    /// Writes the GLSL name for a type reference. Types defined as PrimitiveType are emitted under
    /// their own identifier. A type name with no mapping throws.
    /// </summary>
    public override void Visit(ValueTypeNode node, object context)
    {
        var uav = node.Definition as PrimitiveType;

        if (uav != null)
        {
            // Records that the referencing file needs the defining file's .glsl counterpart
            // included, so the named type is declared before use.
            AddInclude(((SymbolNode)node).AsAlias.SourceFile, node.Definition.AsAlias.SourceFile, ".glsl");

            Writer.Write(uav.Identifier.ToString(), false);
            return;
        }

        var type = node.TypeName.ToString();

        switch (type)
        {
        // The FACE type becomes bool because EmitMain passes gl_FrontFacing for face parameters.
        case "FACE":
            Writer.Write("bool", false);
            break;
        case "bool":
        case "int":
        case "float":
            Writer.Write(type, false);
            break;

        case "int2":
            Writer.Write("ivec2", false);
            break;

        case "int3":
            Writer.Write("ivec3", false);
            break;

        case "int4":
            Writer.Write("ivec4", false);
            break;

        case "float2":
            Writer.Write("vec2", false);
            break;

        case "float3":
            Writer.Write("vec3", false);
            break;

        case "float4":
            Writer.Write("vec4", false);
            break;

        case "float2x2":
            Writer.Write("mat2", false);
            break;

        case "float3x3":
            Writer.Write("mat3", false);
            break;

        case "float4x4":
            Writer.Write("mat4", false);
            break;

        // Maps to the same mat4x3 type that the gxToFloat3x4 rewrites construct.
        case "float3x4":
            Writer.Write("mat4x3", false);
            break;

        default:
            throw CreateNotSupported(node);
        }
    }


    /// <summary>
    /// Constant buffers are declared with the uniform keyword.
    /// </summary>
    protected override string BufferKeyword
    {
        get { return ("uniform"); }
    }

    /// <summary>
    /// Variables declared through this hook are written with the const keyword.
    /// </summary>
    protected override string VariableKeyword
    {
        get { return ("const"); }
    }

    protected override bool EmitParameterDefaults
    {
        get { return (true); }
    }

    protected override bool EmitSemantics
    {
        get { return (false); }
    }

    /// <summary>
    /// Picks the operator text for the given operator on the given type. Operator LessGreater on
    /// bool yields null. BitwiseXor on bool yields ^^, which is the GLSL logical exclusive-or. All
    /// other cases defer to the base class.
    /// </summary>
    protected override string GetAssignmentOperator(Level op, TypeSymbol type)
    {
        if (op == Level.LessGreater && type.IsExactly(PredefinedType.Bool))
            return (null);

        if (op == Level.BitwiseXor && type.IsExactly(PredefinedType.Bool))
            return ("^^");

        return (base.GetAssignmentOperator(op, type));
    }

    /// <summary>
    /// Only files with a .glsl extension are written; the extension check is given true for its
    /// second argument.
    /// </summary>
    protected override bool ShouldEmit(FilePath path)
    {
        return (path.HasExtension(".glsl", true));
    }

    /// <summary>
    /// Writes the shared GpuX.glsl header under the root node, overwriting it on each call, and
    /// returns its path. The header sets high precision defaults, defines noperspective as empty
    /// when GX_GLSL_GLES30 is defined, and provides gxFace, which maps gl_FrontFacing to +1.0 or
    /// -1.0.
    /// </summary>
    protected override FilePath GetExtraRoot()
    {
        FilePath path = RootNode.GetFile("GpuX.glsl");

        PathExtensions.WriteAllText(path, @"#ifndef GPU_X
#define GPU_X

// GLSL's default layout for storing matrix values is column-major.
//
// By convention, shader code uses the product ""matrix * column-vector"".
//
// The product ""row-vector * matrix"" is only used as an inplace optimization for
// ""transpose(matrix) * column-vector"".
//
// Changing the layout to row-major will not break the behaviour of the shader code. However, the
// code that uploads matrix values to the GPU must be aware of the memory layout, which is the case
// for the render effect framework of Solvedex 3D.
//
// With column-major layout, the 'mat4x3' type consumes three consecutive 'vec4' values.

precision highp float;
precision highp int;
precision highp sampler2DArray;
precision highp samplerCube;

#ifdef GX_GLSL_GLES30
#define noperspective
#endif

float gxFace(bool frontFacing)
{
  return frontFacing ? +1.0 : -1.0;
}

#endif
", null, false);

        return (path);
    }

    /// <summary>
    /// Emits the compute entry function, its work-group size layout, and a main that calls the
    /// function with built-in IDs for parameters that carry a system value.
    /// </summary>
    protected override void WriteStage(ComputeStage stage, OverloadCandidate method)
    {
        EmitFunction(method);

        // Set after EmitFunction because BeginFunction inside it clears the flags.
        // GetRegisterSuffix uses this flag to raise ES targets to version 310 and to add compute
        // extensions on desktop targets below gl43.
        m_computeShader = true;

        // ..
        // Emit the work group size.
        // ..

        Writer.Write(string.Format(
                  "layout(local_size_x = {0}, local_size_y = {1}, local_size_z = {2}) in;",
                  stage.WorkGroupSize.X, stage.WorkGroupSize.Y, stage.WorkGroupSize.Z), false).NewLine(2);

        // ..
        // Emit the 'main' function.
        // ..

        Writer.Write("void main()", false).NewLine(1).OpenBrace().Indent(1).NewLine(1);
        // Starts the call to the entry function inside main.
        Writer.Write(method.Name.DisplayText, false).OpenParen();

        // Set only once an argument has actually been written. Parameters whose system value is
        // neither group ID nor thread ID add nothing and so produce no stray comma.
        var comma = false;

        for (int i = 0; i < method.Parameters.Length; i++)
        {
            if (comma)
                Writer.Comma(true).Space(true);

            // The GLSL IDs are unsigned vectors, so each one is converted to ivec3 to match the
            // integer parameter types.
            switch (AttributeArgumentExtensions.WrapAsValue(method.Parameters.GetAt(i)).SystemValue)
            {
            case ShaderSystemValue.DispatchGroupID:
                Writer.Write("ivec3(gl_WorkGroupID)", false);
                comma = true;
                break;

            case ShaderSystemValue.DispatchThreadID:
                Writer.Write("ivec3(gl_GlobalInvocationID)", false);
                comma = true;
                break;
            }
        }

        // Closes the call, then the body of main.
        Writer.Close().Semicolon(true).NewLine(1).Unindent(1).Close().NewLine(2);
    }

    /// <summary>
    /// Emits a geometry entry function. Parameter 0 is an array of input vertices. Parameter 1 is a
    /// generic stream whose type argument is the output vertex type. The stream parameter is left
    /// out of the emitted signature; calls on the stream go through the gxStreamAppend and
    /// gxStreamReset helpers declared here.
    /// </summary>
    protected override void WriteStage(GeometryStage stage, OverloadCandidate method)
    {
        // Input vertex element type, taken from parameter 0's array type.
        var type = ((ArrayType)method.Parameters.GetAt(0).ParameterType).ElementType;
        // Output vertex type, taken from the single type argument of the stream parameter.
        var type2 = ((GenericTypeReference)method.Parameters.GetAt(1).ParameterType).TypeArguments.GetAt(0);

        // ..
        // Emit the method declaration.
        // ..

        Writer.Write(string.Format("void gxStreamAppend({0} vertex);", type2), false).NewLine(1);

        // ..
        // Emit the built-in 'gxStreamReset' function.
        // ..

        Writer.Write("void gxStreamReset() { EndPrimitive(); }", false).NewLine(2);

        // Opens the entry function's declaration and clears the feature flags, so m_geometryShader
        // has to be set after this call.
        BeginFunction(method);

        m_geometryShader = true;

        var strm = method.Parameters.GetAt(0);

        strm.ParameterType.Accept(this, null);
        Writer.Space(true).Write(strm.ParameterName.DisplayText, false);

        // Fixed input array size from the input primitive: 2 for lines, 3 for triangles, and 1 for
        // any other code.
        var inc = stage.Input == PrimitiveLines ? 2 :
                  stage.Input == PrimitiveTriangles ? 3 : 1;

        // Sizes the parameter's array with that count, for example points[3] for triangle input.
        Writer.OpenBracket()
           .Write(inc.ToString(), false)
           .Close();

        EmitBody(method.Body);
        EmitSeparator();

        // The input layout keyword uses the same mapping as the array size, so the declared
        // primitive and the count agree.
        Writer.Write("layout", false).OpenParen()
           .Write(stage.Input == PrimitiveLines ? "lines" :
                  stage.Input == PrimitiveTriangles ? "triangles" : "points", false)
           .Close().Space(true).Write("in", false).Semicolon(true).NewLine(2);

        // Declares the input block with the instance name data[]; the unsized array takes its
        // length from the input layout.
        EmitInterfaceBlock(true, type, "data[]", 0, 0);

        // Output strips are chosen by the same primitive codes, with max_vertices taken from the
        // stage.
        Writer.Write("layout", false).OpenParen()
           .Write(stage.Output == PrimitiveLines ? "line_strip" :
                  stage.Output == PrimitiveTriangles ? "triangle_strip" : "points", false).Comma(true)
           .Space(true).Write("max_vertices", false).Space(true).Write("=", false).Space(true).Write(stage.MaxVertices.ToString(), false).Close()
           .Space(true).Write("out", false).Semicolon(true).NewLine(2);

        // Declares the output block with no instance name, so its members are emitted as globals.
        EmitInterfaceBlock(false, type2, null, 0, 0);

        var bindings = GetFields(type2);

        // Defines the gxStreamAppend helper that was declared earlier. It copies each field of the
        // vertex into the block outputs, sets gl_Position, and then calls EmitVertex.
        Writer.Write("void", false).Space(true).Write("gxStreamAppend", false).OpenParen();
        type2.Accept(this, null);

        Writer.Space(true).Write("data", false).Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);

        EmitFieldCopies(null, "data", bindings);
        Writer.NewLine(1);

        EmitPositionOutput("data", bindings);
        Writer.NewLine(1);

        Writer.Write("EmitVertex();", false).NewLine(1);
        Writer.Unindent(1).Close().NewLine(2);

        Writer.Write("void", false).Space(true).Write("main", false).OpenParen().Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);

        // Main copies the input block array into a local array of the entry type through a
        // constructor. It then calls the entry function with that local array.
        Writer.Write(string.Format("{0} data[{1}];", type, inc), false).NewLine(2);
        Writer.Write(string.Format("for (int i = 0; i < {0}; i++) data[i] = {1}(::data[i]);", inc, type), false).NewLine(2);
        Writer.Write(string.Format("{0}(data);", method.Name), false).NewLine(1);

        Writer.Unindent(1).Close().NewLine(2);
    }

    /// <summary>
    /// Emits a fragment entry function, then an input block for each non-face parameter and output
    /// declarations for its result fields. A main then calls the function and writes the result
    /// into gl_FragDepth or the gx_-prefixed outputs.
    /// </summary>
    protected override void WriteStage(FragmentStage stage, OverloadCandidate method)
    {
        EmitFunction(method);

        for (var i = 0; i < method.Parameters.Length; i++)
        {
            var id = method.Parameters.GetAt(i);

            // Face parameters get no block because EmitMain passes gl_FrontFacing for them. Other
            // parameters keep only their NoPerspective, Centroid and Sample kinds as interpolation
            // qualifiers.
            if (!IsFaceNode(id.ParameterType))
                EmitInterfaceBlock(true, id.ParameterType, id.ParameterName.DisplayText,
                                   AttributeArgumentExtensions.WrapAsValue(id).Kind,
                                   Attributes.NoPerspective | Attributes.Centroid | Attributes.Sample);
        }

        // The result type's fields, in GetFields order, are scanned twice: first to declare the
        // outputs and then to assign them. Both passes use the same order.
        var bindings = GetFields(method.Type);

        foreach (var binding in bindings)
        {
            var field = AttributeArgumentExtensions.WrapAsValue(binding);

            switch (field.SystemValue)
            {
            // A conservative-depth semantic declares gl_FragDepth with the matching layout. It
            // also sets m_extDepth so that the header enables the conservative-depth extensions.
            case ShaderSystemValue.DepthGreaterEqual:
                Writer.Write("layout(depth_greater) out float gl_FragDepth;", false).NewLine(1);
                m_extDepth = true;
                break;

            case ShaderSystemValue.DepthLessEqual:
                Writer.Write("layout(depth_less) out float gl_FragDepth;", false).NewLine(1);
                m_extDepth = true;
                break;

            case ShaderSystemValue.DepthUnchanged:
                Writer.Write("layout(depth_unchanged) out float gl_FragDepth;", false).NewLine(1);
                m_extDepth = true;
                break;

            // Render targets become out variables at the field's binding location. Each is named
            // gx_ followed by the field name, for example layout(location = 0) out vec4 gx_color.
            case ShaderSystemValue.Render:
                Writer.Write("layout", false).OpenParen().Write("location", false).Space(true).Write("=", false).Space(true)
                   .Write(field.Binding.ToString(), false).Close()
                   .Space(true).Write("out", false).Space(true); binding.Type.Accept(this, null);
                Writer.Space(true).Write("gx_" + binding.Name.ToString(), false)
                   .Semicolon(true).NewLine(1);
                break;
            }
        }

        Writer.NewLine(1);

        // ..
        // Emit the 'main' function.
        // ..

        EmitMain(method, null);

        // Runs after EmitMain has declared result and called the entry function. It copies each
        // depth or render field out of result.
        foreach (var binding in bindings)
        {
            var field = AttributeArgumentExtensions.WrapAsValue(binding);

            switch (field.SystemValue)
            {
            case ShaderSystemValue.DepthGreaterEqual:
            case ShaderSystemValue.DepthLessEqual:
            case ShaderSystemValue.DepthUnchanged:
                Writer.Write("gl_FragDepth", false).Space(true).Write("=", false).Space(true).Write("result", false).Dot().Write(binding.Name.DisplayText, false).Semicolon(true).NewLine(1);
                break;

            case ShaderSystemValue.Render:
                Writer.Write("gx_" + binding.Name.ToString(), false).Space(true).Write("=", false).Space(true).Write("result", false).Dot().Write(binding.Name.DisplayText, false).Semicolon(true).NewLine(1);
                break;
            }
        }

        // Closes the main left open by EmitMain.
        EndMain();
    }

    /// <summary>
    /// Emits a tessellation control entry function. The code expects statement 1 of the body to be
    /// an if whose true block holds the patch-constant code. That block becomes a separate function
    /// named with a _Patch suffix, and the remaining statements become the per-control-point
    /// function. Main runs the patch function on invocation 0 only, then every invocation computes
    /// its own control point.
    /// </summary>
    protected override void WriteStage(TessControlStage stage, OverloadCandidate method)
    {
        // Parameter 0's array element is the control-point input type, parameter 1 is the patch
        // data type, and the return type is the per-point output type.
        var type = ((ArrayType)method.Parameters.GetAt(0).ParameterType).ElementType;
        TypeSymbol type2 = method.Parameters.GetAt(1).ParameterType;
        var type3 = method.Type;

        // Writes the _Patch function signature, which takes only the input control-point array at
        // its fixed size.
        type2.Accept(this, null);
        Writer.Space(true).Write(method.Name.DisplayText + "_Patch", false).OpenParen();
        type.Accept(this, null);
        Writer.Space(true).Write("points", false).OpenBracket().Write(stage.InputControlPoints.ToString(), false).Close().Close().NewLine(1);

        // Builds the body of the _Patch function. It declares a local named data of the patch
        // type, then adds the true-block statements, then returns data.
        var bindings = new ArrayList<Statement>(12);
        var data = MethodName.FromName("data");
        bindings.Add(new VariableStatement(new ConstantSymbol(data, type2, null)));
        bindings.AddRange(((Block)((IfStatement)method.Body.Statements.GetAt(1)).TrueStatement).Statements);
        bindings.Add(new ReturnStatement(new NamedCallExpression(data, null)));
        // The new block is attached to the method so that names resolve against it before it is
        // visited and written.
        new Block(bindings).AttachTo(method).Accept(this, null);

        Writer.NewLine(1);
        // Opens the per-point function; this clears the flags, so m_tessellationShader is set
        // after it.
        BeginFunction(method);

        m_tessellationShader = true;

        type.Accept(this, null);
        Writer.Space(true).Write("points", false).OpenBracket().Write(stage.InputControlPoints.ToString(), false).Close().Comma(true).Space(true);

        type2.Accept(this, null);
        Writer.Space(true);

        Writer.Write("data", false).Comma(true).Space(true).Write("int", false).Space(true).Write("index", false);

        // Reuses the list for the per-point body: all original statements except statement 1, the
        // patch block already emitted above.
        bindings.Clear();
        bindings.AddRange(method.Body.Statements);
        bindings.RemoveAt(1);

        EmitBody((Block)new Block(bindings).AttachTo(method));
        EmitSeparator();

        // Declares the input block as points[], then the output vertex count layout, then the
        // per-point output block result[].
        EmitInterfaceBlock(true, type, "points[]", 0, 0);
        Writer.Write(string.Format("layout(vertices = {0}) out;", stage.OutputControlPoints), false).NewLine(2);

        EmitInterfaceBlock(false, type3, "result[]", 0, 0);

        // The patch qualifier is written just before the block, so the patch data block is shared
        // across the patch rather than kept per vertex.
        Writer.Write("patch", false).Space(true);
        EmitInterfaceBlock(false, type2, "data", 0, 0);

        Writer.Write("void", false).Space(true).Write("main", false).OpenParen().Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);

        Writer.Write(string.Format("{0} points[{1}];", type, stage.InputControlPoints), false).NewLine(1);
        Writer.Write(string.Format("{0} data;", type2), false).NewLine(1);
        Writer.Write(string.Format("{0} result;", type3), false).NewLine(2);

        Writer.Write(string.Format("for (int i = 0; i < {0}; i++) points[i] = {1}(::points[i]);", stage.InputControlPoints, type), false).NewLine(2);

        // Only invocation 0 runs the patch function and writes the shared patch outputs and
        // tessellation levels.
        Writer.Write("if (gl_InvocationID == 0)", false).NewLine(1).OpenBrace().Indent(1).NewLine(1);

        Writer.Write(string.Format("data = {0}_Patch", method.Name), false).OpenParen().Write("points", false).Close().Semicolon(true).NewLine(2);

        var fields = GetFields(type2);

        EmitFieldCopies("data", "data", fields);
        Writer.NewLine(1);

        foreach (var field in fields)
        {
            var sem = AttributeArgumentExtensions.WrapAsValue(field);

            switch (sem.SystemValue)
            {
            case ShaderSystemValue.TessLevelInside:
            case ShaderSystemValue.TessLevelOutside:
                {
                    var prefix = sem.SystemValue == ShaderSystemValue.TessLevelInside ? "gl_TessLevelInner" : "gl_TessLevelOuter";

                    // A level field with no length sets only element 0 of the GLSL array. A field
                    // with a length copies that many elements in a loop, for example four for a
                    // quad's outer levels.
                    if (sem.LengthArg == null)
                    {
                        Writer.Write(string.Format("{0}[0] = data.{1};", prefix, field.Name), false);
                    }
                    else
                    {
                        Writer.Write("for (int i = 0; i < ", false); sem.LengthArg.Accept(this, null);
                        Writer.Write(string.Format("; i++) {0}[i] = data.{1}[i];", prefix, field.Name), false);
                    }

                    Writer.NewLine(1);
                }
                break;
            }
        }

        Writer.Unindent(1).StartLine().Close().NewLine(1);

        // The barrier is written outside the invocation-0 block, so every invocation reaches it.
        // That ordering puts the patch writes before the per-point calls below.
        Writer.NewLine(1).Write("barrier();", false).NewLine(2);

        // Each invocation passes the points, the patch data rebuilt from the patch block, and its
        // own index. It stores the return value in its own slot of result[].
        Writer.Write(string.Format("result = {0}(points, {1}(::data), gl_InvocationID);", method.Name, type2), false).NewLine(2);

        EmitFieldCopies("result[gl_InvocationID]", "result", GetFields(type3));

        Writer.Unindent(1).Close().NewLine(2);
    }

    /// <summary>
    /// Emits a tessellation evaluation entry function. Parameter 0 is patch data, parameter 1 is
    /// the control-point array, and the third parameter is always written as vec3 domain. Main
    /// feeds the function gl_TessCoord for that coordinate and routes the result to the outputs and
    /// gl_Position.
    /// </summary>
    protected override void WriteStage(TessEvalStage stage, OverloadCandidate method)
    {
        TypeSymbol type;

        var type2 = method.Parameters.GetAt(0).ParameterType;
        type = ((ArrayType)method.Parameters.GetAt(1).ParameterType).ElementType;
        var type3 = method.Type;

        // ..
        // Emit the function declaration.
        // ..

        BeginFunction(method);

        m_tessellationShader = true;

        type2.Accept(this, null);
        Writer.Write(string.Format(" data, {0} points[{1}], vec3 domain", type, stage.ControlPoints), false);

        EmitBody(method.Body);
        EmitSeparator();

        // ..
        // Emit the input patch declaration.
        // ..

        String domain = null;

        // Builds the input layout from three stage codes. For example, Domain 8, Partitioning 3
        // and Winding 1 produce layout(triangles, fractional_even_spacing, ccw) in. An unmatched
        // code leaves its part null, which string.Format writes as empty text.
        switch (stage.Domain)
        {
        case PrimitiveTriangles:
            domain = "triangles";
            break;

        case PrimitiveQuads:
            domain = "quads";
            break;

        case PrimitiveLines:
            domain = "isolines";
            break;
        }

        String partitioning = null;

        switch (stage.Partitioning)
        {
        case SpacingEqual:
            partitioning = "equal_spacing";
            break;

        case SpacingFractionalEven:
            partitioning = "fractional_even_spacing";
            break;

        case SpacingFractionalOdd:
            partitioning = "fractional_odd_spacing";
            break;
        }

        String winding = null;

        switch (stage.Winding)
        {
        case WindingClockwise:
            winding = ", cw";
            break;

        case WindingCounterClockwise:
            winding = ", ccw";
            break;

        case WindingPoints:
            winding = ", point_mode";
            break;
        }

        Writer.Write(string.Format("layout({0}, {1}{2}) in;", domain, partitioning, winding), false).NewLine(2);

        EmitInterfaceBlock(true, type, "points[]", 0, 0);

        Writer.Write("patch", false).Space(true);
        // Patch data arrives through a patch input block named data. Main converts it to the entry
        // type with a constructor call.
        EmitInterfaceBlock(true, type2, "data", 0, 0);

        // Output block with no instance name, so EmitFieldCopies writes its members directly as
        // globals.
        EmitInterfaceBlock(false, type3, null, 0, 0);

        Writer.Write("void", false).Space(true).Write("main", false).OpenParen().Close().NewLine(1).OpenBrace().Indent(1).NewLine(1);

        Writer.Write(string.Format("{0} points[{1}];", type, stage.ControlPoints), false).NewLine(1);
        Writer.Write(string.Format("{0} result;", type3), false).NewLine(2);

        Writer.Write(string.Format("for (int i = 0; i < {0}; i++) points[i] = {1}(::points[i]);",
                  stage.ControlPoints, type), false).NewLine(2);

        Writer.Write(string.Format("result = {0}({1}(::data), points, gl_TessCoord);", method.Name, type2), false).NewLine(2);

        EmitFieldCopies(null, "result", GetFields(type3));
        Writer.NewLine(1);

        EmitPositionOutput("result", GetFields(type3));

        Writer.Unindent(1).Close().NewLine(2);
    }

    /// <summary>
    /// Emits a vertex entry function. Each field of each parameter becomes a separate global input
    /// named parameter_field, so p.position becomes p_position. Main rebuilds each parameter from
    /// these globals and copies the result to an unnamed output block and to gl_Position.
    /// </summary>
    protected override void WriteStage(VertexStage stage, OverloadCandidate method)
    {
        EmitFunction(method);

        for (int i = 0; i < method.Parameters.Length; i++)
        {
            var strm = method.Parameters.GetAt(i);
            var fields = GetFields(strm.ParameterType);

            foreach (var field in fields)
            {
                // A field with a length is written as an input array of that size.
                Writer.Write("in", false).Space(true); field.Type.Accept(this, null);
                Writer.Space(true).Write(strm.ParameterName.ToString() + "_" + field.Name.ToString(), false);

                Expression index;

                if ((index = AttributeArgumentExtensions.WrapAsValue(field).LengthArg) != null)
                {
                    Writer.OpenBracket();
                    index.Accept(this, null);
                    Writer.Close();
                }

                Writer.Semicolon(true).NewLine(1);
            }

            Writer.NewLine(1);
        }

        EmitInterfaceBlock(false, method.Type, null, 0, 0);
        // The underscore separator tells EmitMain to rebuild each parameter from its
        // parameter_field globals, in the same GetFields order used to declare them.
        EmitMain(method, "_");

        var bindings = GetFields(method.Type);

        EmitFieldCopies(null, "result", bindings);
        Writer.NewLine(1);

        EmitPositionOutput("result", bindings);

        EndMain();
    }


    /// <summary>
    /// Returns the GLSL qualifier text for an interpolation or storage attribute. Any other
    /// attribute gets an empty string.
    /// </summary>
    protected override string GetSemanticName(Attributes attribute)
    {
        switch (attribute)
        {
        case Attributes.NoPerspective:
            return ("noperspective");

        case Attributes.Centroid:
            return ("centroid");

        case Attributes.Sample:
            return ("sample");

        case Attributes.GroupShared:
            return ("shared");

        default:
            return ("");
        }
    }

    /// <summary>
    /// Stores the binding rather than writing anything; WriteResourceField uses it for the storage
    /// buffers that follow.
    /// </summary>
    protected override void EmitBufferRegister(int binding)
    {
        m_nextBinding = binding;
    }

    /// <summary>
    /// Builds the #version line and extension directives from a target suffix and the current
    /// feature flags. For example, gles30 gives #version 300 es, or 310 es if compute was used, or
    /// 320 es if sample shading was used; gl43 gives #version 430 core. Any suffix that starts with
    /// neither gles nor gl throws.
    /// </summary>
    protected override string GetRegisterSuffix(string suffix)
    {
        if (suffix.StartsWith("gles"))
        {
            var version = m_sampleShading ? "32" : m_computeShader ? "31" : suffix.Substring(4);

            var header = "#version " + version + "0 es";

            if (m_extDepth)
            {
                header += "\n#extension GL_ARB_conservative_depth : enable";
                header += "\n#extension GL_EXT_conservative_depth : enable";
            }

            // Version checks compare suffixes as strings, so gles30 and gles31 sort before gles32
            // and get the geometry or tessellation extensions added.
            if (m_geometryShader && suffix.CompareTo("gles32") < 0)
            {
                header += "\n#extension GL_EXT_geometry_shader : enable";
            }

            if (m_tessellationShader && suffix.CompareTo("gles32") < 0)
            {
                header += "\n#extension GL_ARB_tessellation_shader : enable";
                header += "\n#extension GL_EXT_tessellation_shader : enable";
                header += "\n#extension GL_OES_tessellation_shader : enable";
            }

            return (header);
        }
        else if (suffix.StartsWith("gl"))
        {
            var header = "#version " + suffix.Substring(2) + "0 core";

            // Below gl43, compute needs both the compute and storage-buffer extensions.
            if (m_computeShader && suffix.CompareTo("gl43") < 0)
            {
                header += "\n#extension GL_ARB_compute_shader : enable\n"
                       +  "#extension GL_ARB_shader_storage_buffer_object : enable";
            }

            if (m_extDepth && suffix.CompareTo("gl42") < 0)
            {
                header += "\n#extension GL_ARB_conservative_depth : enable";
                header += "\n#extension GL_EXT_conservative_depth : enable";
            }

            // Unlike the checks above, this one has no version test; any recorded storage-buffer
            // access adds the extension line.
            if (m_storageBuffer)
            {
                header += "\n#extension GL_ARB_shader_storage_buffer_object : enable";
            }

            return (header);
        }

        throw CreateNotSupportedWithDetail("", "Unsupported target");
    }

    /// <summary>
    /// Declares a shader resource field. Buffer types become std430 storage blocks that take the
    /// next binding index. Texture types become uniform samplers or images. Any other type name
    /// throws.
    /// </summary>
    protected override void WriteResourceField(StructField field, string name, string typeName, string argument)
    {
        switch (typeName)
        {
        case "ARRAY":
        case "ARRAY_RW":
        case "BUFFER":
        case "BUFFER_RW":
            // Produces text of the form layout(std430, binding = 3) buffer SSB_name { followed by
            // the member. The doubled braces are string.Format escapes for literal braces.
            Writer.Write(string.Format("layout(std430, binding = {0}) buffer SSB_{1} {{ ", m_nextBinding++, name), false);
            // Non-_RW variants mark the block member readonly.
            if (!typeName.EndsWith("_RW")) Writer.Write("readonly", false).Space(true);
            // The element type comes from the field's generic type argument; a non-generic field
            // falls back to int.
            var arrayType = field.Type as GenericTypeReference;
            if (arrayType != null) arrayType.TypeArguments.GetAt(0).Accept(this, null);
            else Writer.Write("int", false);
            Writer.Write(" " + name + "[]; }", false);
            break;

        default:
            {
                string type;

                switch (typeName)
                {
                // Plain 2D textures are declared as sampler2DArray, which is why the gxTexture2D
                // rewrites sample at layer 0.
                case "TEXTURE_2D":
                    type = "sampler2DArray";
                    break;

                case "TEXTURE_2D_ARRAY":
                    type = "sampler2DArray";
                    break;

                case "TEXTURE_2D_RW":
                    type = "image2D";
                    break;

                case "TEXTURE_CUBE":
                    type = "samplerCube";
                    break;

                default:
                    throw CreateNotSupportedWithDetail(field, "Unknown shader resource type.");
                }

                Writer.Write("uniform", false).Space(true).Write(type, false).Space(true).Write(name, false);
            }
            break;
        }
    }

    /// <summary>
    /// Collects the StructField members of a structure type across all its member groups, then
    /// sorts them with CompareFields using their semantic info. Interface blocks, field copies and
    /// main's constructor arguments all use this order, so they line up.
    /// </summary>
    private static StructField[] GetFields(TypeSymbol a)
    {
        var classSymbol = a.Definition as ClassSymbol;

        // Anything other than a ClassSymbol-defined type cannot supply fields and is reported.
        if (classSymbol == null)
            throw CreateNotSupportedWithDetail(a, "Not a structure type with fields.");

        IIndexedList<StructField> fields = new ArrayList<StructField>(12);

        for (int i = 0; i < classSymbol.MemberGroups.Length; i++)
        {
            var group = classSymbol.MemberGroups.GetAt(i);

            for (int j = 0; j < group.Members.Length; j++)
            {
                var field = group.Members.GetAt(j) as StructField;

                if (field != null)
                    fields.Add(field);
            }
        }

        // Wraps each field with its semantic info so the sort can compare semantics; the Source of
        // each wrapper is unwrapped afterward.
        List<SemanticInfo<StructField>> infos = fields.Select(f => AttributeArgumentExtensions.WrapAsValue(f)).ToList();

        infos.Sort(CompareFields<StructField>);

        return (infos.Select(s => s.Source).ToArray());
    }

    /// <summary>
    /// Picks the swizzle that narrows a texture result to the element type of the texture in the
    /// first argument. An int or float element gives .x, float2 gives .xy, float3 gives .xyz and
    /// float4 gives nothing. Anything else throws.
    /// </summary>
    [HotPath]
    private static string GetSwizzle(InvocationExpression a)
    {
        if (a.Arguments.Length > 0)
        {
            var type = a.Arguments.GetAt(0).Expression.ResultType;

            // For texture arrays, the element type is looked up on the array's element.
            if (type is ArrayType)
                type = ((ArrayType)type).ElementType;

            var generic = type as GenericTypeReference;

            if (generic != null && generic.TypeArguments.Length == 1)
            {
                switch (generic.TypeArguments.GetAt(0).ToString())
                {
                case "int":
                case "float":
                    return (".x");

                case "float2":
                    return (".xy");

                case "float3":
                    return (".xyz");

                case "float4":
                    return ("");
                }
            }
        }

        throw CreateNotSupported(a);
    }

    /// <summary>
    /// Writes a complete function: the header through BeginFunction, every parameter as a type and
    /// name pair, then the body and a separator comment.
    /// </summary>
    private void EmitFunction(OverloadCandidate a)
    {
        BeginFunction(a);

        var comma = false;

        for (int i = 0; i < a.Parameters.Length; i++)
        {
            var parameter = a.Parameters.GetAt(i);

            if (comma)
                Writer.Comma(true).Space(true);
            else
                comma = true;

            parameter.ParameterType.Accept(this, null);
            Writer.Space(true).Write(parameter.ParameterName.DisplayText, false);
        }

        EmitBody(a.Body);
        EmitSeparator();
    }

    /// <summary>
    /// Closes the parameter list opened by BeginFunction, writes the block, and ends the line. The
    /// Unindent(2) undoes the Indent(2) that BeginFunction applied.
    /// </summary>
    private void EmitBody(Block a)
    {
        Writer.Unindent(2).Close().NewLine(1);
        a.Accept(this, null);
        Writer.NewLine(1);
    }

    /// <summary>
    /// Clears every feature flag, then writes the optional qualifier, the return type, the name and
    /// the opening parenthesis. The caller writes the parameters and must then call EmitBody to
    /// close them.
    /// </summary>
    private void BeginFunction(OverloadCandidate a)
    {
        m_computeShader = false;
        m_extDepth = false;
        m_geometryShader = false;
        m_sampleShading = false;
        m_storageBuffer = false;
        m_tessellationShader = false;

        if (a.Qualifier != null)
            a.Qualifier.Accept(this, null);

        a.Type.Accept(this, null);
        Writer.Space(true).Write(a.Name.DisplayText, false).OpenParen().Indent(2);
    }

    /// <summary>
    /// Fills the rest of the current line with dashes after a comment marker, then leaves a blank
    /// line.
    /// </summary>
    private void EmitSeparator()
    {
        Writer.Write("// ", false).Write('-', Writer.LineWidth - Writer.Column).NewLine(2);
    }

    /// <summary>
    /// Writes target.field = source.field for each field, prefixed with ::. With a null target the
    /// left side is just ::field, which is how members of unnamed output blocks are written.
    /// </summary>
    private void EmitFieldCopies(string target, string source, StructField[] fields)
    {
        foreach (var field in fields)
        {
            Writer.Write("::", false);

            if (target != null)
                Writer.Write(target, false).Dot();

            Writer.Write(field.Name.DisplayText, false).Space(true).Write("=", false).Space(true).Write(source, false).Dot().Write(field.Name.DisplayText, false).Semicolon(true).NewLine(1);
        }
    }

    /// <summary>
    /// Assigns any field with the Position system value to gl_Position and then negates its y
    /// component. For example, a y of 0.5 is written out as -0.5.
    /// </summary>
    private void EmitPositionOutput(string source, StructField[] fields)
    {
        foreach (var field in fields)
        {
            if (AttributeArgumentExtensions.WrapAsValue(field).SystemValue == ShaderSystemValue.Position)
            {
                Writer.Write("gl_Position", false).Space(true).Write("=", false).Space(true).Write(source, false).Dot().Write(field.Name.DisplayText, false).Semicolon(true).NewLine(1);
                Writer.Write("gl_Position.y *= -1.0;", false).NewLine(1);
            }
        }
    }

    /// <summary>
    /// Writes an in or out block named IB_ plus the type, with one member per field, and an
    /// optional instance name. Qualifiers come from each field's kind combined with the extra
    /// qualifiers and then masked. Calls that pass a mask of 0 get no interpolation qualifiers at
    /// all.
    /// </summary>
    private void EmitInterfaceBlock(bool input, TypeSymbol type, string name,
                                    Attributes qualifiers = 0,
                                    Attributes mask = Attributes.NoPerspective | Attributes.Centroid | Attributes.Sample | Attributes.GroupShared)
    {
        var fields = GetFields(type);

        Writer.Write(input ? "in" : "out", false).Space(true).Write("IB_" + type, false).Space(true).OpenBrace().Indent(1).NewLine(1);

        foreach (var field in fields)
        {
            var info = AttributeArgumentExtensions.WrapAsValue(field);
            var flags = (info.Kind | qualifiers) & mask;

            // Sample wins over centroid when both are set, since only one of them is written.
            // Using sample also sets m_sampleShading, which raises ES targets to version 320.
            if ((flags & Attributes.Sample) != 0)
            {
                Writer.Write(GetSemanticName(Attributes.Sample), false).Space(true);
                m_sampleShading = true;
            }
            else if ((flags & Attributes.Centroid) != 0)
            {
                Writer.Write(GetSemanticName(Attributes.Centroid), false).Space(true);
            }

            if ((flags & Attributes.NoPerspective) != 0)
                Writer.Write(GetSemanticName(Attributes.NoPerspective), false).Space(true);

            field.Type.Accept(this, null);
            Writer.Space(true).Write(field.Name.DisplayText, false);

            if (info.LengthArg != null)
            {
                Writer.OpenBracket();
                info.LengthArg.Accept(this, null);
                Writer.Close();
            }

            Writer.Semicolon(true).NewLine(1);
        }

        // Closes the block on a new line, then adds the instance name if there is one.
        Writer.StartLine().Unindent(1).Close();

        if (name != null)
            Writer.Space(true).Write(name, false);

        Writer.Semicolon(true).NewLine(2);
    }

    /// <summary>
    /// Opens main, declares result of the function's return type, and assigns result from a call to
    /// the entry function. Main is left open so the caller can copy fields out before EndMain
    /// closes it.
    /// </summary>
    private void EmitMain(OverloadCandidate a, string separator)
    {
        Writer.Write("void", false).Space(true).Write("main", false).OpenParen().Close().NewLine(1).OpenBrace().NewLine(1).Indent(1);

        a.Type.Accept(this, null);
        Writer.Space(true).Write("result", false).Semicolon(true).NewLine(2);

        Writer.Write("result", false).Space(true).Write("=", false).Space(true).Write(a.Name.DisplayText, false).OpenParen().Indent(1);

        for (int i = 0; i < a.Parameters.Length; i++)
        {
            var parameter = a.Parameters.GetAt(i);

            if (i > 0)
                Writer.Comma(true).Space(true);

            // Face parameters receive the built-in front-facing bool directly.
            if (IsFaceNode(parameter.ParameterType))
            {
                Writer.Write("gl_FrontFacing", false);
            }
            else
            {
                // Each other argument is written as a constructor of the parameter's type. With a
                // null separator, it is built from the interface block instance of the same name.
                // With a separator, it is built from the per-field globals, for example
                // Vertex(p_a, p_b).
                Writer.Write(parameter.ParameterType.ToString(), false).OpenParen();

                if (separator == null)
                {
                    Writer.Write(parameter.ParameterName.DisplayText, false);
                }
                else
                {
                    var fields = GetFields(parameter.ParameterType);

                    for (int j = 0; j < fields.Length; j++)
                    {
                        if (j > 0)
                            Writer.Comma(true).Space(true);

                        Writer.Write(parameter.ParameterName.ToString() + separator + fields[j].Name.ToString(), false);
                    }
                }

                Writer.Close();
            }
        }

        Writer.Unindent(1).Close().Semicolon(true).NewLine(2);
    }

    /// <summary>
    /// Closes the main body opened by EmitMain.
    /// </summary>
    private void EndMain()
    {
        Writer.StartLine().Unindent(1).Close().NewLine(2);
    }
}
