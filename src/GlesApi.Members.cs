using System;
using System.Runtime.InteropServices;

internal sealed partial class GlesApi
{
    private static readonly LogChannel log;

    private bool hasTextureCompressionS3tc, hasDepth24, hasDepth32, hasStandardDerivatives;

    private ActiveTextureProc activeTexture;
    private BindBufferProc bindBuffer;
    private BindFramebufferProc bindFramebuffer;
    private BindRenderbufferProc bindRenderbuffer;
    private BindTextureProc bindTexture;
    private BlendColorProc blendColor;
    private BlendEquationProc blendEquation;
    private BlendEquationSeparateProc blendEquationSeparate;
    private BlendFuncProc blendFunc;
    private BlendFuncSeparateProc blendFuncSeparate;
    private BufferDataProc bufferData;
    private BufferSubDataProc bufferSubData;
    private CheckFramebufferStatusProc checkFramebufferStatus;
    private ClearProc clear;
    private ClearColorProc clearColor;
    private ClearDepthfProc clearDepthf;
    private ClearStencilProc clearStencil;
    private ColorMaskProc colorMask;
    private CompressedTexSubImage2DProc compressedTexSubImage2D;
    private CreateProgramProc createProgram;
    private CullFaceProc cullFace;
    private DepthFuncProc depthFunc;
    private DepthMaskProc depthMask;
    private DepthRangefProc depthRangef;
    private DisableProc disable;
    private DisableVertexAttribArrayProc disableVertexAttribArray;
    private DrawArraysProc drawArrays;
    private DrawRangeElementsProc drawRangeElements;
    private EnableProc enable;
    private EnableVertexAttribArrayProc enableVertexAttribArray;
    private FinishProc finish;
    private FlushProc flush;
    private FramebufferRenderbufferProc framebufferRenderbuffer;
    private FramebufferTexture2DProc framebufferTexture2D;
    private FrontFaceProc frontFace;
    private GenBuffersProc genBuffers;
    private GenFramebuffersProc genFramebuffers;
    private GenRenderbuffersProc genRenderbuffers;
    private GenTexturesProc genTextures;
    private GenerateMipmapProc generateMipmap;
    private GetAttribLocationProc getAttribLocation;
    private GetBooleanvProc getBooleanv;
    private GetBufferParameterivProc getBufferParameteriv;
    private GetErrorProc getError;
    private GetFloatvProc getFloatv;
    private GetFramebufferAttachmentParameterivProc getFramebufferAttachmentParameteriv;
    private GetGraphicsResetStatusProc getGraphicsResetStatus;
    private GetIntegervProc getIntegerv;
    private GetProgramivProc getProgramiv;
    private GetRenderbufferParameterivProc getRenderbufferParameteriv;
    private GetStringProc getString;
    private GetTexParameterfvProc getTexParameterfv;
    private GetTexParameterivProc getTexParameteriv;
    private GetUniformLocationProc getUniformLocation;
    private GetVertexAttribPointervProc getVertexAttribPointerv;
    private GetVertexAttribfvProc getVertexAttribfv;
    private GetVertexAttribivProc getVertexAttribiv;
    private GetnUniformfvProc getnUniformfv;
    private GetnUniformivProc getnUniformiv;
    private HintProc hint;
    private IsEnabledProc isEnabled;
    private LineWidthProc lineWidth;
    private PixelStoreiProc pixelStorei;
    private PolygonOffsetProc polygonOffset;
    private ProgramBinaryProc programBinary;
    private ReadnPixelsProc readnPixels;
    private RenderbufferStorageProc renderbufferStorage;
    private SampleCoverageProc sampleCoverage;
    private ScissorProc scissor;
    private StencilFuncProc stencilFunc;
    private StencilFuncSeparateProc stencilFuncSeparate;
    private StencilMaskProc stencilMask;
    private StencilMaskSeparateProc stencilMaskSeparate;
    private StencilOpProc stencilOp;
    private StencilOpSeparateProc stencilOpSeparate;
    private TexParameterfProc texParameterf;
    private TexParameterfvProc texParameterfv;
    private TexParameteriProc texParameteri;
    private TexParameterivProc texParameteriv;
    private TexStorage2DProc texStorage2D;
    private TexSubImage2DProc texSubImage2D;
    private Uniform1fProc uniform1f;
    private Uniform1fvProc uniform1fv;
    private Uniform1iProc uniform1i;
    private Uniform1ivProc uniform1iv;
    private Uniform2fProc uniform2f;
    private Uniform2fvProc uniform2fv;
    private Uniform2iProc uniform2i;
    private Uniform2ivProc uniform2iv;
    private Uniform3fProc uniform3f;
    private Uniform3fvProc uniform3fv;
    private Uniform3iProc uniform3i;
    private Uniform3ivProc uniform3iv;
    private Uniform4fProc uniform4f;
    private Uniform4fvProc uniform4fv;
    private Uniform4iProc uniform4i;
    private Uniform4ivProc uniform4iv;
    private UniformMatrix2fvProc uniformMatrix2fv;
    private UniformMatrix3fvProc uniformMatrix3fv;
    private UniformMatrix4fvProc uniformMatrix4fv;
    private UseProgramProc useProgram;
    private VertexAttrib1fProc vertexAttrib1f;
    private VertexAttrib1fvProc vertexAttrib1fv;
    private VertexAttrib2fProc vertexAttrib2f;
    private VertexAttrib2fvProc vertexAttrib2fv;
    private VertexAttrib3fProc vertexAttrib3f;
    private VertexAttrib3fvProc vertexAttrib3fv;
    private VertexAttrib4fProc vertexAttrib4f;
    private VertexAttrib4fvProc vertexAttrib4fv;
    private VertexAttribPointerProc vertexAttribPointer;
    private ViewportProc viewport;

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ActiveTextureProc(int texture);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BindBufferProc(int target, int buffer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BindFramebufferProc(int target, int framebuffer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BindRenderbufferProc(int target, int renderbuffer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BindTextureProc(int target, int texture);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BlendColorProc(float red, float green, float blue, float alpha);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BlendEquationProc(int mode);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BlendEquationSeparateProc(int modeRGB, int modeAlpha);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BlendFuncProc(int sfactor, int dfactor);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BlendFuncSeparateProc(int sfactorRGB, int dfactorRGB, int sfactorAlpha, int dfactorAlpha);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BufferDataProc(int target, IntPtr size, IntPtr data, int usage);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void BufferSubDataProc(int target, IntPtr offset, IntPtr size, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int CheckFramebufferStatusProc(int target);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ClearColorProc(float red, float green, float blue, float alpha);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ClearDepthfProc(float d);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ClearProc(int mask);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ClearStencilProc(int s);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ColorMaskProc(byte red, byte green, byte blue, byte alpha);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void CompressedTexSubImage2DProc(int target, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int CreateProgramProc();
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void CullFaceProc(int mode);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DepthFuncProc(int func);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DepthMaskProc(byte flag);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DepthRangefProc(float n, float f);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DisableProc(int cap);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DisableVertexAttribArrayProc(int index);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DrawArraysProc(int mode, int first, int count);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void DrawRangeElementsProc(int mode, int start, int end, int count, int type, IntPtr indices);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void EnableProc(int cap);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void EnableVertexAttribArrayProc(int index);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void FinishProc();
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void FlushProc();
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void FramebufferRenderbufferProc(int target, int attachment, int renderbuffertarget, int renderbuffer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void FramebufferTexture2DProc(int target, int attachment, int textarget, int texture, int level);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void FrontFaceProc(int mode);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GenBuffersProc(int n, IntPtr buffers);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GenFramebuffersProc(int n, IntPtr framebuffers);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GenRenderbuffersProc(int n, IntPtr renderbuffers);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GenTexturesProc(int n, IntPtr textures);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GenerateMipmapProc(int target);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetAttribLocationProc(int program, IntPtr name);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetBooleanvProc(int pname, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetBufferParameterivProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetErrorProc();
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetFloatvProc(int pname, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetFramebufferAttachmentParameterivProc(int target, int attachment, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetGraphicsResetStatusProc();
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetIntegervProc(int pname, [ArrayParam] int[] data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetProgramivProc(int program, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetRenderbufferParameterivProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate IntPtr GetStringProc(int name);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetTexParameterfvProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetTexParameterivProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate int GetUniformLocationProc(int program, IntPtr name);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetVertexAttribPointervProc(int index, int pname, IntPtr pointer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetVertexAttribfvProc(int index, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetVertexAttribivProc(int index, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetnUniformfvProc(int program, int location, int bufSize, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void GetnUniformivProc(int program, int location, int bufSize, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void HintProc(int target, int mode);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate byte IsEnabledProc(int cap);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void LineWidthProc(float width);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void PixelStoreiProc(int pname, int param);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void PolygonOffsetProc(float factor, float units);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ProgramBinaryProc(int program, int binaryFormat, IntPtr binary, int length);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ReadnPixelsProc(int x, int y, int width, int height, int format, int type, int bufSize, IntPtr data);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void RenderbufferStorageProc(int target, int internalformat, int width, int height);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void SampleCoverageProc(float value, byte invert);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ScissorProc(int x, int y, int width, int height);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilFuncProc(int func, int @ref, int mask);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilFuncSeparateProc(int face, int func, int @ref, int mask);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilMaskProc(int mask);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilMaskSeparateProc(int face, int mask);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilOpProc(int fail, int zfail, int zpass);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void StencilOpSeparateProc(int face, int sfail, int dpfail, int dppass);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexParameterfProc(int target, int pname, float param);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexParameterfvProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexParameteriProc(int target, int pname, int param);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexParameterivProc(int target, int pname, IntPtr @params);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexStorage2DProc(int target, int levels, int internalformat, int width, int height);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void TexSubImage2DProc(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform1fProc(int location, float v0);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform1fvProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform1iProc(int location, int v0);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform1ivProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform2fProc(int location, float v0, float v1);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform2fvProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform2iProc(int location, int v0, int v1);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform2ivProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform3fProc(int location, float v0, float v1, float v2);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform3fvProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform3iProc(int location, int v0, int v1, int v2);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform3ivProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform4fProc(int location, float v0, float v1, float v2, float v3);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform4fvProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform4iProc(int location, int v0, int v1, int v2, int v3);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void Uniform4ivProc(int location, int count, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void UniformMatrix2fvProc(int location, int count, byte transpose, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void UniformMatrix3fvProc(int location, int count, byte transpose, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void UniformMatrix4fvProc(int location, int count, byte transpose, IntPtr value);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void UseProgramProc(int program);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib1fProc(int index, float x);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib1fvProc(int index, IntPtr v);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib2fProc(int index, float x, float y);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib2fvProc(int index, IntPtr v);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib3fProc(int index, float x, float y, float z);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib3fvProc(int index, IntPtr v);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib4fProc(int index, float x, float y, float z, float w);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttrib4fvProc(int index, IntPtr v);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void VertexAttribPointerProc(int index, int size, int type, byte normalized, int stride, IntPtr pointer);
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate void ViewportProc(int x, int y, int width, int height);
}
