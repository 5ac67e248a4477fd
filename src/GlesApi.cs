[ApiId("FDE21BEC-ECA1-4EF4-ACC6-82EE41A68CA2")]
internal sealed partial class GlesApi : ShaderMessagePump {
    /// <summary>
    /// Returns whatever the native getError delegate yields; that delegate is only assigned by the
    /// glGetError request in LoadEntryPoints, so calling this before the entry points are loaded
    /// would invoke an unassigned field and throw a NullReferenceException.
    /// </summary>
    public int GetError() {
        return getError.Invoke();
    }
    /// <summary>
    /// getString returns a native pointer, and Marshal.PtrToStringAnsi copies the null-terminated
    /// ANSI text it points to into a managed string. A zero pointer comes back as null rather than
    /// as an empty string, so callers must handle null. Like GetError, this depends on getString
    /// having been loaded first.
    /// </summary>
    public string GetString(int name) {
        return System.Runtime.InteropServices.Marshal.PtrToStringAnsi(getString.Invoke(name));
    }

    /// <summary>
    /// Reports that no debug messages were fetched: it returns 0 for every input and leaves the
    /// buffer and the four arrays untouched. Any caller that loops on the returned count therefore
    /// reads nothing from this API.
    /// </summary>
    protected override int FetchDebugMessages(ByteBuffer buffer, int[] first, int[] second, int[] third, int[] fourth) {
        return 0;
    }

    /// <summary>
    /// A maximum length of 0 goes with FetchDebugMessages above always returning 0. Both overrides
    /// together tell the base class there is no debug message output to size or read.
    /// </summary>
    protected override int GetMaxDebugMessageLength() {
        return 0;
    }

    /// <summary>
    /// Hands the base class the single static channel created in the static constructor. Every
    /// instance of this class therefore logs to the same channel.
    /// </summary>
    protected override LogChannel GetDebugLog() {
        return log;
    }

    /// <summary>
    /// Routes the base class's generic error query to GetError. This means error checks made by the
    /// shared base code read the value returned by the loaded glGetError entry point.
    /// </summary>
    protected override int GetLastError() {
        return GetError();
    }

    /// <summary>
    /// Fills every native delegate field before the extension flags are computed. Each call passes
    /// the entry point's exported name, the delegate type and the target field, plus the same -1
    /// and true arguments.
    /// </summary>
    protected override void LoadEntryPoints() {
        // Each line follows the same pattern: the generic argument gives the delegate signature,
        // and the out parameter is the field that GetError, GetString and the other wrappers
        // invoke later. To add an entry point, add its delegate type and field and a matching line
        // here.
        this.llo<GlesApi.ActiveTextureProc>("glActiveTexture", -1, out activeTexture, true);
        this.llo<GlesApi.BindBufferProc>("glBindBuffer", -1, out bindBuffer, true);
        this.llo<GlesApi.BindFramebufferProc>("glBindFramebuffer", -1, out bindFramebuffer, true);
        this.llo<GlesApi.BindRenderbufferProc>("glBindRenderbuffer", -1, out bindRenderbuffer, true);
        this.llo<GlesApi.BindTextureProc>("glBindTexture", -1, out bindTexture, true);
        this.llo<GlesApi.BlendColorProc>("glBlendColor", -1, out blendColor, true);
        this.llo<GlesApi.BlendEquationProc>("glBlendEquation", -1, out blendEquation, true);
        this.llo<GlesApi.BlendEquationSeparateProc>("glBlendEquationSeparate", -1, out blendEquationSeparate, true);
        this.llo<GlesApi.BlendFuncProc>("glBlendFunc", -1, out blendFunc, true);
        this.llo<GlesApi.BlendFuncSeparateProc>("glBlendFuncSeparate", -1, out blendFuncSeparate, true);
        this.llo<GlesApi.BufferDataProc>("glBufferData", -1, out bufferData, true);
        this.llo<GlesApi.BufferSubDataProc>("glBufferSubData", -1, out bufferSubData, true);
        this.llo<GlesApi.CheckFramebufferStatusProc>("glCheckFramebufferStatus", -1, out checkFramebufferStatus, true);
        this.llo<GlesApi.ClearProc>("glClear", -1, out clear, true);
        this.llo<GlesApi.ClearColorProc>("glClearColor", -1, out clearColor, true);
        this.llo<GlesApi.ClearDepthfProc>("glClearDepthf", -1, out clearDepthf, true);
        this.llo<GlesApi.ClearStencilProc>("glClearStencil", -1, out clearStencil, true);
        this.llo<GlesApi.ColorMaskProc>("glColorMask", -1, out colorMask, true);
        this.llo<GlesApi.CompressedTexSubImage2DProc>("glCompressedTexSubImage2D", -1, out compressedTexSubImage2D, true);
        this.llo<GlesApi.CreateProgramProc>("glCreateProgram", -1, out createProgram, true);
        this.llo<GlesApi.CullFaceProc>("glCullFace", -1, out cullFace, true);
        this.llo<GlesApi.DepthFuncProc>("glDepthFunc", -1, out depthFunc, true);
        this.llo<GlesApi.DepthMaskProc>("glDepthMask", -1, out depthMask, true);
        this.llo<GlesApi.DepthRangefProc>("glDepthRangef", -1, out depthRangef, true);
        this.llo<GlesApi.DisableProc>("glDisable", -1, out disable, true);
        this.llo<GlesApi.DisableVertexAttribArrayProc>("glDisableVertexAttribArray", -1, out disableVertexAttribArray, true);
        this.llo<GlesApi.DrawArraysProc>("glDrawArrays", -1, out drawArrays, true);
        this.llo<GlesApi.DrawRangeElementsProc>("glDrawRangeElements", -1, out drawRangeElements, true);
        this.llo<GlesApi.EnableProc>("glEnable", -1, out enable, true);
        this.llo<GlesApi.EnableVertexAttribArrayProc>("glEnableVertexAttribArray", -1, out enableVertexAttribArray, true);
        this.llo<GlesApi.FinishProc>("glFinish", -1, out finish, true);
        this.llo<GlesApi.FlushProc>("glFlush", -1, out flush, true);
        this.llo<GlesApi.FramebufferRenderbufferProc>("glFramebufferRenderbuffer", -1, out framebufferRenderbuffer, true);
        this.llo<GlesApi.FramebufferTexture2DProc>("glFramebufferTexture2D", -1, out framebufferTexture2D, true);
        this.llo<GlesApi.FrontFaceProc>("glFrontFace", -1, out frontFace, true);
        this.llo<GlesApi.GenBuffersProc>("glGenBuffers", -1, out genBuffers, true);
        this.llo<GlesApi.GenerateMipmapProc>("glGenerateMipmap", -1, out generateMipmap, true);
        this.llo<GlesApi.GenFramebuffersProc>("glGenFramebuffers", -1, out genFramebuffers, true);
        this.llo<GlesApi.GenRenderbuffersProc>("glGenRenderbuffers", -1, out genRenderbuffers, true);
        this.llo<GlesApi.GenTexturesProc>("glGenTextures", -1, out genTextures, true);
        this.llo<GlesApi.GetAttribLocationProc>("glGetAttribLocation", -1, out getAttribLocation, true);
        this.llo<GlesApi.GetBooleanvProc>("glGetBooleanv", -1, out getBooleanv, true);
        this.llo<GlesApi.GetBufferParameterivProc>("glGetBufferParameteriv", -1, out getBufferParameteriv, true);
        // This assignment is what makes GetError, and through it GetLastError, usable.
        this.llo<GlesApi.GetErrorProc>("glGetError", -1, out getError, true);
        this.llo<GlesApi.GetFloatvProc>("glGetFloatv", -1, out getFloatv, true);
        this.llo<GlesApi.GetFramebufferAttachmentParameterivProc>("glGetFramebufferAttachmentParameteriv", -1, out getFramebufferAttachmentParameteriv, true);
        this.llo<GlesApi.GetGraphicsResetStatusProc>("glGetGraphicsResetStatus", -1, out getGraphicsResetStatus, true);
        this.llo<GlesApi.GetIntegervProc>("glGetIntegerv", -1, out getIntegerv, true);
        this.llo<GlesApi.GetnUniformfvProc>("glGetnUniformfv", -1, out getnUniformfv, true);
        this.llo<GlesApi.GetnUniformivProc>("glGetnUniformiv", -1, out getnUniformiv, true);
        this.llo<GlesApi.GetProgramivProc>("glGetProgramiv", -1, out getProgramiv, true);
        this.llo<GlesApi.GetRenderbufferParameterivProc>("glGetRenderbufferParameteriv", -1, out getRenderbufferParameteriv, true);
        // This assignment is what makes GetString usable, and with it GetVersionString and
        // GetExtensionName. All four extension checks below run after this line has executed.
        this.llo<GlesApi.GetStringProc>("glGetString", -1, out getString, true);
        this.llo<GlesApi.GetTexParameterfvProc>("glGetTexParameterfv", -1, out getTexParameterfv, true);
        this.llo<GlesApi.GetTexParameterivProc>("glGetTexParameteriv", -1, out getTexParameteriv, true);
        this.llo<GlesApi.GetUniformLocationProc>("glGetUniformLocation", -1, out getUniformLocation, true);
        this.llo<GlesApi.GetVertexAttribfvProc>("glGetVertexAttribfv", -1, out getVertexAttribfv, true);
        this.llo<GlesApi.GetVertexAttribivProc>("glGetVertexAttribiv", -1, out getVertexAttribiv, true);
        this.llo<GlesApi.GetVertexAttribPointervProc>("glGetVertexAttribPointerv", -1, out getVertexAttribPointerv, true);
        this.llo<GlesApi.HintProc>("glHint", -1, out hint, true);
        this.llo<GlesApi.IsEnabledProc>("glIsEnabled", -1, out isEnabled, true);
        this.llo<GlesApi.LineWidthProc>("glLineWidth", -1, out lineWidth, true);
        this.llo<GlesApi.PixelStoreiProc>("glPixelStorei", -1, out pixelStorei, true);
        this.llo<GlesApi.PolygonOffsetProc>("glPolygonOffset", -1, out polygonOffset, true);
        this.llo<GlesApi.ProgramBinaryProc>("glProgramBinary", -1, out programBinary, true);
        this.llo<GlesApi.ReadnPixelsProc>("glReadnPixels", -1, out readnPixels, true);
        this.llo<GlesApi.RenderbufferStorageProc>("glRenderbufferStorage", -1, out renderbufferStorage, true);
        this.llo<GlesApi.SampleCoverageProc>("glSampleCoverage", -1, out sampleCoverage, true);
        this.llo<GlesApi.ScissorProc>("glScissor", -1, out scissor, true);
        this.llo<GlesApi.StencilFuncProc>("glStencilFunc", -1, out stencilFunc, true);
        this.llo<GlesApi.StencilFuncSeparateProc>("glStencilFuncSeparate", -1, out stencilFuncSeparate, true);
        this.llo<GlesApi.StencilMaskProc>("glStencilMask", -1, out stencilMask, true);
        this.llo<GlesApi.StencilMaskSeparateProc>("glStencilMaskSeparate", -1, out stencilMaskSeparate, true);
        this.llo<GlesApi.StencilOpProc>("glStencilOp", -1, out stencilOp, true);
        this.llo<GlesApi.StencilOpSeparateProc>("glStencilOpSeparate", -1, out stencilOpSeparate, true);
        this.llo<GlesApi.TexParameterfProc>("glTexParameterf", -1, out texParameterf, true);
        this.llo<GlesApi.TexParameterfvProc>("glTexParameterfv", -1, out texParameterfv, true);
        this.llo<GlesApi.TexParameteriProc>("glTexParameteri", -1, out texParameteri, true);
        this.llo<GlesApi.TexParameterivProc>("glTexParameteriv", -1, out texParameteriv, true);
        this.llo<GlesApi.TexStorage2DProc>("glTexStorage2D", -1, out texStorage2D, true);
        this.llo<GlesApi.TexSubImage2DProc>("glTexSubImage2D", -1, out texSubImage2D, true);
        this.llo<GlesApi.Uniform1fProc>("glUniform1f", -1, out uniform1f, true);
        this.llo<GlesApi.Uniform1fvProc>("glUniform1fv", -1, out uniform1fv, true);
        this.llo<GlesApi.Uniform1iProc>("glUniform1i", -1, out uniform1i, true);
        this.llo<GlesApi.Uniform1ivProc>("glUniform1iv", -1, out uniform1iv, true);
        this.llo<GlesApi.Uniform2fProc>("glUniform2f", -1, out uniform2f, true);
        this.llo<GlesApi.Uniform2fvProc>("glUniform2fv", -1, out uniform2fv, true);
        this.llo<GlesApi.Uniform2iProc>("glUniform2i", -1, out uniform2i, true);
        this.llo<GlesApi.Uniform2ivProc>("glUniform2iv", -1, out uniform2iv, true);
        this.llo<GlesApi.Uniform3fProc>("glUniform3f", -1, out uniform3f, true);
        this.llo<GlesApi.Uniform3fvProc>("glUniform3fv", -1, out uniform3fv, true);
        this.llo<GlesApi.Uniform3iProc>("glUniform3i", -1, out uniform3i, true);
        this.llo<GlesApi.Uniform3ivProc>("glUniform3iv", -1, out uniform3iv, true);
        this.llo<GlesApi.Uniform4fProc>("glUniform4f", -1, out uniform4f, true);
        this.llo<GlesApi.Uniform4fvProc>("glUniform4fv", -1, out uniform4fv, true);
        this.llo<GlesApi.Uniform4iProc>("glUniform4i", -1, out uniform4i, true);
        this.llo<GlesApi.Uniform4ivProc>("glUniform4iv", -1, out uniform4iv, true);
        this.llo<GlesApi.UniformMatrix2fvProc>("glUniformMatrix2fv", -1, out uniformMatrix2fv, true);
        this.llo<GlesApi.UniformMatrix3fvProc>("glUniformMatrix3fv", -1, out uniformMatrix3fv, true);
        this.llo<GlesApi.UniformMatrix4fvProc>("glUniformMatrix4fv", -1, out uniformMatrix4fv, true);
        this.llo<GlesApi.UseProgramProc>("glUseProgram", -1, out useProgram, true);
        this.llo<GlesApi.VertexAttrib1fProc>("glVertexAttrib1f", -1, out vertexAttrib1f, true);
        this.llo<GlesApi.VertexAttrib1fvProc>("glVertexAttrib1fv", -1, out vertexAttrib1fv, true);
        this.llo<GlesApi.VertexAttrib2fProc>("glVertexAttrib2f", -1, out vertexAttrib2f, true);
        this.llo<GlesApi.VertexAttrib2fvProc>("glVertexAttrib2fv", -1, out vertexAttrib2fv, true);
        this.llo<GlesApi.VertexAttrib3fProc>("glVertexAttrib3f", -1, out vertexAttrib3f, true);
        this.llo<GlesApi.VertexAttrib3fvProc>("glVertexAttrib3fv", -1, out vertexAttrib3fv, true);
        this.llo<GlesApi.VertexAttrib4fProc>("glVertexAttrib4f", -1, out vertexAttrib4f, true);
        this.llo<GlesApi.VertexAttrib4fvProc>("glVertexAttrib4fv", -1, out vertexAttrib4fv, true);
        this.llo<GlesApi.VertexAttribPointerProc>("glVertexAttribPointer", -1, out vertexAttribPointer, true);
        this.llo<GlesApi.ViewportProc>("glViewport", -1, out viewport, true);
        // Each flag is computed once per load and holds only the result of HasExtension for the
        // exact name given. If the entry points are loaded again, the flags are recomputed as
        // well.
        hasTextureCompressionS3tc = HasExtension("GL_EXT_texture_compression_s3tc");
        hasDepth24 = HasExtension("GL_OES_depth24");
        hasDepth32 = HasExtension("GL_OES_depth32");
        hasStandardDerivatives = HasExtension("GL_OES_standard_derivatives");
    }

    /// <summary>
    /// Registers a single library file name to be searched for the native entry points. No other
    /// candidate names are added here.
    /// </summary>
    protected override void AddSearchPaths(IMatchTest<string> names) {
        names.Add("Opengl32.dll");
    }

    /// <summary>
    /// Only index 0 produces a value, namely the full string that GetString returns for name 7939.
    /// Every other index returns null. For example, index 0 gives that string and index 1 gives
    /// null, so anything that enumerates extension names by index stops after the first entry.
    /// </summary>
    protected override string GetExtensionName(int index) {
        // Any nonzero index, negative ones included, ends the lookup here without calling into
        // native code.
        if (index != 0) {
            return null;
        }
        // This can still be null if the native call returns a zero pointer, as described at
        // GetString.
        return GetString(7939);
    }

    /// <summary>
    /// Returns the text that GetString yields for name 7938. It may be null for the same
    /// zero-pointer reason as GetExtensionName.
    /// </summary>
    protected override string GetVersionString() {
        return GetString(7938);
    }

    /// <summary>
    /// The runtime runs this static constructor once, before the class is first used. That
    /// guarantees log is set before GetDebugLog can return it.
    /// </summary>
    static GlesApi() {
        // The channel name is fixed here, so all output from every instance is grouped under this
        // one channel.
        log = LogFactory.GetChannel("Tinman.Engine.API.GLSC");
    }
}
