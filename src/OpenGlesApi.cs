/*
 * Binds OpenGL ES functions by name into fields and answers the base class's hooks through them.
 * LoadEntryPoints first looks up a fixed core list without recording success. Then, for each
 * extension HasExtension accepts and for the 3.1 and 3.2 versions, it loads that group's names and
 * sets a feature flag that is true only when every llo call in the group returned true. Many
 * fields are bound under several suffixed names, and each later lookup rewrites the field, so the
 * order of the groups decides what is left. The other members call through fields LoadEntryPoints
 * fills (agsq, agti, agvv, agvw, agsp), so they rely on it having run.
 */
using System;
using System.Runtime.InteropServices;

[ApiId("5E75ADA2-99B9-409F-8715-EA168A928484")]
internal sealed partial class OpenGlesApi : ShaderMessagePump
{
	/// <summary>
	/// Passes all eight arguments unchanged to agsp and returns its int result. agsp is written by
	/// the glGetDebugMessageLogKHR lookup in the GL_KHR_debug block and again by
	/// glGetDebugMessageLog in the version 3.2 block, so whichever of those ran last supplies the
	/// function. The argument order (sources, types, ids, severities, lengths) follows the GL
	/// debug-log call. ids may be null, and FetchDebugMessages always passes null, so message ids
	/// are never collected through that path.
	/// </summary>
	public int InvokeWithBuffers(int count, int bufferSize, [ArrayParam] int[] sources, [ArrayParam] int[] types, [ArrayParam] int[]? ids, [ArrayParam] int[] severities, [ArrayParam] int[] lengths, nint messageLog)
	{
		return agsp(count, bufferSize, sources, types, ids, severities, lengths, messageLog);
	}

	/// <summary>
	/// Calls agsq, bound from glGetError in the unconditional core list, and returns the code
	/// unchanged. GetLastError is the base-class route to it.
	/// </summary>
	public int GetError()
	{
		return agsq();
	}

	/// <summary>
	/// Calls agti with the caller's array as the output. Every caller in this class passes a
	/// one-element array from NewResultArray(1) and reads index 0 right after, so only names that
	/// yield one integer are queried here. A name that writes several values would need a longer
	/// array.
	/// </summary>
	public void GetIntegerv(int name, [ArrayParam] int[] values)
	{
		agti(name, values);
	}

	/// <summary>
	/// agvv returns a native pointer to a zero-terminated string, and Marshal.PtrToStringAnsi
	/// copies it into a managed string. A zero pointer gives null. GetVersionString is the caller
	/// in this class.
	/// </summary>
	public string GetString(int name)
	{
		return Marshal.PtrToStringAnsi(agvv(name));
	}

	/// <summary>
	/// Same conversion as GetString, but through agvw with an index. GetExtensionName calls it only
	/// after checking the index against the driver's count, so it is never asked for an index at or
	/// past that count.
	/// </summary>
	public string GetStringi(int name, int index)
	{
		return Marshal.PtrToStringAnsi(agvw(name, index));
	}

	/// <summary>
	/// Adapts the base class's buffers to InvokeWithBuffers: the message count is lengths.Length,
	/// the byte budget is buffer.Capacity, the text goes to buffer.Address, and ids is null. The
	/// arrays arrive as (lengths, severities, sources, types) and are passed on as (sources, types,
	/// null, severities, lengths). Because the count comes from lengths alone, severities, sources
	/// and types must each hold at least lengths.Length entries. With 16 lengths and a 4096-byte
	/// buffer, the call asks for at most 16 messages whose text fits in 4096 bytes.
	/// </summary>
	protected override int FetchDebugMessages(ByteBuffer buffer, int[] lengths, int[] severities, int[] sources, int[] types)
	{
		return InvokeWithBuffers(lengths.Length, buffer.Capacity, sources, types, null, severities, lengths, buffer.Address);
	}

	protected override int GetMaxDebugMessageLength()
	{
		// The queried state is read only when hasVersion32 or hasKhrDebug was set in LoadEntryPoints. Both flags
		// are set only when their gate passed and all of their entry points loaded. Otherwise this
		// returns 0 without touching the driver.
		if (hasVersion32 || hasKhrDebug)
		{
			int[] values;
			// NewResultArray(1) supplies the one-element array the driver writes into. The result is read
			// from index 0 right after.
			GetIntegerv(37187, values = NewResultArray(1));
			return values[0];
		}
		return 0;
	}

	/// <summary>
	/// Returns the static channel that type initialization fetched once, so every instance logs to
	/// the same channel.
	/// </summary>
	protected override LogChannel GetDebugLog()
	{
		return api;
	}

	/// <summary>
	/// Base-class hook for the last error. It forwards to GetError and so reads through agsq.
	/// </summary>
	protected override int GetLastError()
	{
		return GetError();
	}

	/// <summary>
	/// Runs in three phases whose order matters. The core list binds unconditionally and ignores
	/// results. Each extension block runs only if HasExtension accepts its name, ANDs every llo
	/// result into flag and stores flag in that extension's feature field. The 3.1 and 3.2 blocks
	/// do the same behind IsVersionAtLeast. C# requires an out argument to be assigned before a
	/// normal return, so each llo call that returns writes its field whether the lookup succeeded
	/// or not. A later block therefore replaces whatever an earlier block left in a shared field.
	/// </summary>
	protected override void LoadEntryPoints()
	{
		// Core lookups pass true as the last argument and discard the bool result, so a core name
		// the driver lacks changes no feature flag. Every lookup in this method, core or gated,
		// passes -1 as the second argument. Because the field is an out argument, each type
		// argument must match its field's declared type exactly.
		this.llo<fys>("glActiveTexture", -1, out agkl, true);
		this.llo<fyu>("glAttachShader", -1, out agkn, true);
		this.llo<fyy>("glBeginQuery", -1, out agkr, true);
		this.llo<fza>("glBeginTransformFeedback", -1, out agkt, true);
		this.llo<fzb>("glBindAttribLocation", -1, out agku, true);
		this.llo<fzc>("glBindBuffer", -1, out agkv, true);
		this.llo<fzd>("glBindBufferBase", -1, out agkw, true);
		this.llo<fze>("glBindBufferRange", -1, out agkx, true);
		this.llo<fzh>("glBindFramebuffer", -1, out agla, true);
		this.llo<fzl>("glBindRenderbuffer", -1, out agle, true);
		this.llo<fzm>("glBindSampler", -1, out aglf, true);
		this.llo<fzo>("glBindTexture", -1, out aglh, true);
		this.llo<fzp>("glBindTransformFeedback", -1, out agli, true);
		this.llo<fzq>("glBindVertexArray", -1, out aglj, true);
		this.llo<fzt>("glBlendColor", -1, out aglm, true);
		this.llo<fzu>("glBlendEquation", -1, out agln, true);
		this.llo<fzw>("glBlendEquationSeparate", -1, out aglp, true);
		this.llo<fzy>("glBlendFunc", -1, out aglr, true);
		this.llo<gaa>("glBlendFuncSeparate", -1, out aglt, true);
		this.llo<gad>("glBlitFramebuffer", -1, out aglw, true);
		this.llo<gai>("glBufferData", -1, out agmb, true);
		this.llo<gan>("glBufferSubData", -1, out agmg, true);
		this.llo<gao>("glCheckFramebufferStatus", -1, out agmh, true);
		this.llo<gap>("glClear", -1, out agmi, true);
		this.llo<gaq>("glClearBufferfi", -1, out agmj, true);
		this.llo<gar>("glClearBufferfv", -1, out agmk, true);
		this.llo<gas>("glClearBufferiv", -1, out agml, true);
		this.llo<gat>("glClearBufferuiv", -1, out agmm, true);
		this.llo<gau>("glClearColor", -1, out agmn, true);
		this.llo<gav>("glClearDepthf", -1, out agmo, true);
		this.llo<gax>("glClearStencil", -1, out agmq, true);
		this.llo<gba>("glClientWaitSync", -1, out agmt, true);
		this.llo<gbc>("glColorMask", -1, out agmv, true);
		this.llo<gbe>("glCompileShader", -1, out agmx, true);
		this.llo<gbf>("glCompressedTexImage2D", -1, out agmy, true);
		this.llo<gbg>("glCompressedTexImage3D", -1, out agmz, true);
		this.llo<gbi>("glCompressedTexSubImage2D", -1, out agnb, true);
		this.llo<gbj>("glCompressedTexSubImage3D", -1, out agnc, true);
		this.llo<gbm>("glCopyBufferSubData", -1, out agnf, true);
		this.llo<gbp>("glCopyTexImage2D", -1, out agni, true);
		this.llo<gbq>("glCopyTexSubImage2D", -1, out agnj, true);
		this.llo<gbr>("glCopyTexSubImage3D", -1, out agnk, true);
		this.llo<gcd>("glCreateProgram", -1, out agnw, true);
		this.llo<gcf>("glCreateShader", -1, out agny, true);
		this.llo<gci>("glCullFace", -1, out agob, true);
		this.llo<gcm>("glDeleteBuffers", -1, out agof, true);
		this.llo<gco>("glDeleteFramebuffers", -1, out agoh, true);
		this.llo<gct>("glDeleteProgram", -1, out agom, true);
		this.llo<gcw>("glDeleteQueries", -1, out agop, true);
		this.llo<gcy>("glDeleteRenderbuffers", -1, out agor, true);
		this.llo<gcz>("glDeleteSamplers", -1, out agos, true);
		this.llo<gdb>("glDeleteShader", -1, out agou, true);
		this.llo<gdc>("glDeleteSync", -1, out agov, true);
		this.llo<gdd>("glDeleteTextures", -1, out agow, true);
		this.llo<gde>("glDeleteTransformFeedbacks", -1, out agox, true);
		this.llo<gdf>("glDeleteVertexArrays", -1, out agoy, true);
		this.llo<gdg>("glDepthFunc", -1, out agoz, true);
		this.llo<gdh>("glDepthMask", -1, out agpa, true);
		this.llo<gdk>("glDepthRangef", -1, out agpd, true);
		this.llo<gdn>("glDetachShader", -1, out agpg, true);
		this.llo<gdo>("glDisable", -1, out agph, true);
		this.llo<gdq>("glDisableVertexAttribArray", -1, out agpj, true);
		this.llo<gdu>("glDrawArrays", -1, out agpn, true);
		this.llo<gdw>("glDrawArraysInstanced", -1, out agpp, true);
		this.llo<gdy>("glDrawBuffers", -1, out agpr, true);
		this.llo<geb>("glDrawElements", -1, out agpu, true);
		this.llo<gee>("glDrawElementsInstanced", -1, out agpx, true);
		this.llo<gek>("glDrawRangeElements", -1, out agqd, true);
		this.llo<ges>("glEnable", -1, out agql, true);
		this.llo<gev>("glEnableVertexAttribArray", -1, out agqn, true);
		this.llo<gez>("glEndQuery", -1, out agqr, true);
		this.llo<gfb>("glEndTransformFeedback", -1, out agqt, true);
		this.llo<gfc>("glFenceSync", -1, out agqu, true);
		this.llo<gfd>("glFinish", -1, out agqv, true);
		this.llo<gff>("glFlush", -1, out agqx, true);
		this.llo<gfg>("glFlushMappedBufferRange", -1, out agqy, true);
		this.llo<gfl>("glFramebufferRenderbuffer", -1, out agrd, true);
		this.llo<gfp>("glFramebufferTexture2D", -1, out agrh, true);
		this.llo<gfs>("glFramebufferTextureLayer", -1, out agrk, true);
		this.llo<gft>("glFrontFace", -1, out agrl, true);
		this.llo<gfu>("glGenBuffers", -1, out agrm, true);
		this.llo<gfv>("glGenerateMipmap", -1, out agrn, true);
		this.llo<gfx>("glGenFramebuffers", -1, out agrp, true);
		this.llo<ggc>("glGenQueries", -1, out agru, true);
		this.llo<gge>("glGenRenderbuffers", -1, out agrw, true);
		this.llo<ggf>("glGenSamplers", -1, out agrx, true);
		this.llo<ggh>("glGenTextures", -1, out agrz, true);
		this.llo<ggi>("glGenTransformFeedbacks", -1, out agsa, true);
		this.llo<ggj>("glGenVertexArrays", -1, out agsb, true);
		this.llo<ggk>("glGetActiveAttrib", -1, out agsc, true);
		this.llo<ggl>("glGetActiveUniform", -1, out agsd, true);
		this.llo<ggm>("glGetActiveUniformBlockiv", -1, out agse, true);
		this.llo<ggn>("glGetActiveUniformBlockName", -1, out agsf, true);
		this.llo<ggo>("glGetActiveUniformsiv", -1, out agsg, true);
		this.llo<ggp>("glGetAttachedShaders", -1, out agsh, true);
		this.llo<ggq>("glGetAttribLocation", -1, out agsi, true);
		this.llo<ggs>("glGetBooleanv", -1, out agsk, true);
		this.llo<ggt>("glGetBufferParameteri64v", -1, out agsl, true);
		this.llo<ggu>("glGetBufferParameteriv", -1, out agsm, true);
		this.llo<ggv>("glGetBufferPointerv", -1, out agsn, true);
		// agsq backs GetError and, through it, GetLastError.
		this.llo<ggy>("glGetError", -1, out agsq, true);
		this.llo<ghd>("glGetFloatv", -1, out agsv, true);
		this.llo<ghf>("glGetFragDataLocation", -1, out agsx, true);
		this.llo<ghh>("glGetFramebufferAttachmentParameteriv", -1, out agsz, true);
		this.llo<ghm>("glGetInteger64i_v", -1, out agte, true);
		this.llo<ghn>("glGetInteger64v", -1, out agtf, true);
		this.llo<gho>("glGetIntegeri_v", -1, out agtg, true);
		// agti backs GetIntegerv, which GetMaxDebugMessageLength, GetExtensionName and
		// GetVideoMemory call.
		this.llo<ghq>("glGetIntegerv", -1, out agti, true);
		this.llo<ghr>("glGetInternalformativ", -1, out agtj, true);
		this.llo<gix>("glGetProgramBinary", -1, out agup, true);
		this.llo<giy>("glGetProgramInfoLog", -1, out aguq, true);
		this.llo<gja>("glGetProgramiv", -1, out agus, true);
		this.llo<gjk>("glGetQueryiv", -1, out agvc, true);
		this.llo<gjo>("glGetQueryObjectuiv", -1, out agvg, true);
		this.llo<gjq>("glGetRenderbufferParameteriv", -1, out agvi, true);
		this.llo<gjr>("glGetSamplerParameterfv", -1, out agvj, true);
		this.llo<gju>("glGetSamplerParameteriv", -1, out agvm, true);
		this.llo<gjx>("glGetShaderInfoLog", -1, out agvp, true);
		this.llo<gjy>("glGetShaderiv", -1, out agvq, true);
		this.llo<gjz>("glGetShaderPrecisionFormat", -1, out agvr, true);
		this.llo<gka>("glGetShaderSource", -1, out agvs, true);
		// agvv and agvw back GetString and GetStringi, which GetVersionString and GetExtensionName
		// use. If IsVersionAtLeast or HasExtension reach those methods, they depend on these two
		// lookups, and every gated block below runs after them.
		this.llo<gkd>("glGetString", -1, out agvv, true);
		this.llo<gke>("glGetStringi", -1, out agvw, true);
		this.llo<gkf>("glGetSynciv", -1, out agvx, true);
		this.llo<gki>("glGetTexParameterfv", -1, out agwa, true);
		this.llo<gkl>("glGetTexParameteriv", -1, out agwd, true);
		this.llo<gko>("glGetTransformFeedbackVarying", -1, out agwg, true);
		this.llo<gkq>("glGetUniformBlockIndex", -1, out agwi, true);
		this.llo<gkr>("glGetUniformfv", -1, out agwj, true);
		this.llo<gkt>("glGetUniformIndices", -1, out agwl, true);
		this.llo<gku>("glGetUniformiv", -1, out agwm, true);
		this.llo<gkv>("glGetUniformLocation", -1, out agwn, true);
		this.llo<gkw>("glGetUniformuiv", -1, out agwo, true);
		this.llo<gkz>("glGetVertexAttribfv", -1, out agwr, true);
		this.llo<gla>("glGetVertexAttribIiv", -1, out agws, true);
		this.llo<glb>("glGetVertexAttribIuiv", -1, out agwt, true);
		this.llo<glc>("glGetVertexAttribiv", -1, out agwu, true);
		this.llo<gld>("glGetVertexAttribPointerv", -1, out agwv, true);
		this.llo<glf>("glHint", -1, out agwx, true);
		this.llo<glo>("glInvalidateFramebuffer", -1, out agxg, true);
		this.llo<glp>("glInvalidateSubFramebuffer", -1, out agxh, true);
		this.llo<glq>("glIsBuffer", -1, out agxi, true);
		this.llo<glr>("glIsEnabled", -1, out agxj, true);
		this.llo<glu>("glIsFramebuffer", -1, out agxm, true);
		this.llo<gma>("glIsProgram", -1, out agxs, true);
		this.llo<gmd>("glIsQuery", -1, out agxv, true);
		this.llo<gmf>("glIsRenderbuffer", -1, out agxx, true);
		this.llo<gmg>("glIsSampler", -1, out agxy, true);
		this.llo<gmi>("glIsShader", -1, out agya, true);
		this.llo<gmj>("glIsSync", -1, out agyb, true);
		this.llo<gmk>("glIsTexture", -1, out agyc, true);
		this.llo<gmm>("glIsTransformFeedback", -1, out agye, true);
		this.llo<gmn>("glIsVertexArray", -1, out agyf, true);
		this.llo<gmp>("glLineWidth", -1, out agyh, true);
		this.llo<gmq>("glLinkProgram", -1, out agyi, true);
		this.llo<gmw>("glMapBufferRange", -1, out agyo, true);
		this.llo<gpf>("glPauseTransformFeedback", -1, out ahax, true);
		this.llo<gpg>("glPixelStorei", -1, out ahay, true);
		this.llo<gpj>("glPolygonOffset", -1, out ahbb, true);
		this.llo<gpo>("glProgramBinary", -1, out ahbg, true);
		this.llo<gpp>("glProgramParameteri", -1, out ahbh, true);
		this.llo<gre>("glReadBuffer", -1, out ahcw, true);
		this.llo<gri>("glReadPixels", -1, out ahda, true);
		this.llo<grk>("glReleaseShaderCompiler", -1, out ahdc, true);
		this.llo<grl>("glRenderbufferStorage", -1, out ahdd, true);
		this.llo<grm>("glRenderbufferStorageMultisample", -1, out ahde, true);
		this.llo<grr>("glResumeTransformFeedback", -1, out ahdj, true);
		this.llo<grs>("glSampleCoverage", -1, out ahdk, true);
		this.llo<gru>("glSamplerParameterf", -1, out ahdm, true);
		this.llo<grv>("glSamplerParameterfv", -1, out ahdn, true);
		this.llo<grw>("glSamplerParameteri", -1, out ahdo, true);
		this.llo<grz>("glSamplerParameteriv", -1, out ahdr, true);
		this.llo<gsa>("glScissor", -1, out ahds, true);
		this.llo<gsn>("glShaderBinary", -1, out ahef, true);
		this.llo<gso>("glShaderSource", -1, out aheg, true);
		this.llo<gta>("glStencilFunc", -1, out ahes, true);
		this.llo<gtb>("glStencilFuncSeparate", -1, out ahet, true);
		this.llo<gtc>("glStencilMask", -1, out aheu, true);
		this.llo<gtd>("glStencilMaskSeparate", -1, out ahev, true);
		this.llo<gte>("glStencilOp", -1, out ahew, true);
		this.llo<gtf>("glStencilOpSeparate", -1, out ahex, true);
		this.llo<gtr>("glTexImage2D", -1, out ahfj, true);
		this.llo<gts>("glTexImage3D", -1, out ahfk, true);
		this.llo<gtw>("glTexParameterf", -1, out ahfo, true);
		this.llo<gtx>("glTexParameterfv", -1, out ahfp, true);
		this.llo<gty>("glTexParameteri", -1, out ahfq, true);
		this.llo<gub>("glTexParameteriv", -1, out ahft, true);
		this.llo<gud>("glTexStorage2D", -1, out ahfv, true);
		this.llo<guf>("glTexStorage3D", -1, out ahfx, true);
		this.llo<gun>("glTexSubImage2D", -1, out ahgf, true);
		this.llo<guo>("glTexSubImage3D", -1, out ahgg, true);
		this.llo<gus>("glTransformFeedbackVaryings", -1, out ahgk, true);
		this.llo<guu>("glUniform1f", -1, out ahgm, true);
		this.llo<guv>("glUniform1fv", -1, out ahgn, true);
		this.llo<guw>("glUniform1i", -1, out ahgo, true);
		this.llo<guz>("glUniform1iv", -1, out ahgr, true);
		this.llo<gva>("glUniform1ui", -1, out ahgs, true);
		this.llo<gvd>("glUniform1uiv", -1, out ahgv, true);
		this.llo<gve>("glUniform2f", -1, out ahgw, true);
		this.llo<gvf>("glUniform2fv", -1, out ahgx, true);
		this.llo<gvg>("glUniform2i", -1, out ahgy, true);
		this.llo<gvj>("glUniform2iv", -1, out ahhb, true);
		this.llo<gvk>("glUniform2ui", -1, out ahhc, true);
		this.llo<gvn>("glUniform2uiv", -1, out ahhf, true);
		this.llo<gvo>("glUniform3f", -1, out ahhg, true);
		this.llo<gvp>("glUniform3fv", -1, out ahhh, true);
		this.llo<gvq>("glUniform3i", -1, out ahhi, true);
		this.llo<gvt>("glUniform3iv", -1, out ahhl, true);
		this.llo<gvu>("glUniform3ui", -1, out ahhm, true);
		this.llo<gvx>("glUniform3uiv", -1, out ahhp, true);
		this.llo<gvy>("glUniform4f", -1, out ahhq, true);
		this.llo<gvz>("glUniform4fv", -1, out ahhr, true);
		this.llo<gwa>("glUniform4i", -1, out ahhs, true);
		this.llo<gwd>("glUniform4iv", -1, out ahhv, true);
		this.llo<gwe>("glUniform4ui", -1, out ahhw, true);
		this.llo<gwh>("glUniform4uiv", -1, out ahhz, true);
		this.llo<gwi>("glUniformBlockBinding", -1, out ahia, true);
		this.llo<gwl>("glUniformMatrix2fv", -1, out ahid, true);
		this.llo<gwm>("glUniformMatrix2x3fv", -1, out ahie, true);
		this.llo<gwn>("glUniformMatrix2x4fv", -1, out ahif, true);
		this.llo<gwo>("glUniformMatrix3fv", -1, out ahig, true);
		this.llo<gwp>("glUniformMatrix3x2fv", -1, out ahih, true);
		this.llo<gwq>("glUniformMatrix3x4fv", -1, out ahii, true);
		this.llo<gwr>("glUniformMatrix4fv", -1, out ahij, true);
		this.llo<gws>("glUniformMatrix4x2fv", -1, out ahik, true);
		this.llo<gwt>("glUniformMatrix4x3fv", -1, out ahil, true);
		this.llo<gwu>("glUnmapBuffer", -1, out ahim, true);
		this.llo<gwv>("glUseProgram", -1, out ahin, true);
		this.llo<gwy>("glValidateProgram", -1, out ahiq, true);
		this.llo<gxb>("glVertexAttrib1f", -1, out ahit, true);
		this.llo<gxc>("glVertexAttrib1fv", -1, out ahiu, true);
		this.llo<gxd>("glVertexAttrib2f", -1, out ahiv, true);
		this.llo<gxe>("glVertexAttrib2fv", -1, out ahiw, true);
		this.llo<gxf>("glVertexAttrib3f", -1, out ahix, true);
		this.llo<gxg>("glVertexAttrib3fv", -1, out ahiy, true);
		this.llo<gxh>("glVertexAttrib4f", -1, out ahiz, true);
		this.llo<gxi>("glVertexAttrib4fv", -1, out ahja, true);
		this.llo<gxk>("glVertexAttribDivisor", -1, out ahjc, true);
		this.llo<gxm>("glVertexAttribI4i", -1, out ahje, true);
		this.llo<gxn>("glVertexAttribI4iv", -1, out ahjf, true);
		this.llo<gxo>("glVertexAttribI4ui", -1, out ahjg, true);
		this.llo<gxp>("glVertexAttribI4uiv", -1, out ahjh, true);
		this.llo<gxr>("glVertexAttribIPointer", -1, out ahjj, true);
		this.llo<gxs>("glVertexAttribPointer", -1, out ahjk, true);
		this.llo<gxu>("glViewport", -1, out ahjm, true);
		this.llo<gye>("glWaitSync", -1, out ahjw, true);
		// Feature flags for extensions that add no entry points take the HasExtension result directly.
		// Extensions that add entry points follow the pattern below.
		hasAmdCompressed3dcTexture = HasExtension("GL_AMD_compressed_3DC_texture");
		hasAmdCompressedAtcTexture = HasExtension("GL_AMD_compressed_ATC_texture");
		// The same pattern repeats for each extension: flag starts as the HasExtension result, and each
		// llo result is ANDed in. The feature field is assigned only inside the if, so an
		// extension the driver does not list leaves its field untouched. When it is listed, the
		// field is true only if every entry point in the group loaded.
		bool flag;
		if (flag = HasExtension("GL_AMD_framebuffer_multisample_advanced"))
		{
			// On bool, flag &= x evaluates x every time, unlike &&, so every llo call in a block
			// runs even after one fails. If the first lookup here fails and the second succeeds,
			// flag ends false, yet ahdf was still written by a successful lookup. A false feature
			// field does not mean that none of the block's fields were bound.
			flag &= this.llo<goj>("glNamedRenderbufferStorageMultisampleAdvancedAMD", -1, out ahab, false);
			flag &= this.llo<grn>("glRenderbufferStorageMultisampleAdvancedAMD", -1, out ahdf, false);
			hasAmdFramebufferMultisampleAdvanced = flag;
		}
		if (flag = HasExtension("GL_AMD_performance_monitor"))
		{
			// All eleven lookups must return true for hasAmdPerformanceMonitor to be true. One
			// missing name turns the whole flag false, although the other ten fields are still
			// written.
			flag &= this.llo<fyw>("glBeginPerfMonitorAMD", -1, out agkp, false);
			flag &= this.llo<gcr>("glDeletePerfMonitorsAMD", -1, out agok, false);
			flag &= this.llo<gex>("glEndPerfMonitorAMD", -1, out agqp, false);
			flag &= this.llo<gfz>("glGenPerfMonitorsAMD", -1, out agrr, false);
			flag &= this.llo<gin>("glGetPerfMonitorCounterDataAMD", -1, out aguf, false);
			flag &= this.llo<gio>("glGetPerfMonitorCounterInfoAMD", -1, out agug, false);
			flag &= this.llo<gip>("glGetPerfMonitorCountersAMD", -1, out aguh, false);
			flag &= this.llo<giq>("glGetPerfMonitorCounterStringAMD", -1, out agui, false);
			flag &= this.llo<gir>("glGetPerfMonitorGroupsAMD", -1, out aguj, false);
			flag &= this.llo<gis>("glGetPerfMonitorGroupStringAMD", -1, out aguk, false);
			flag &= this.llo<gsj>("glSelectPerfMonitorCountersAMD", -1, out aheb, false);
			hasAmdPerformanceMonitor = flag;
		}
		// Plain name checks like this one are assigned on every run, true or false. Gated fields
		// keep their earlier value when their extension is absent.
		hasAmdProgramBinaryZ400 = HasExtension("GL_AMD_program_binary_Z400");
		hasAngleDepthTexture = HasExtension("GL_ANGLE_depth_texture");
		if (flag = HasExtension("GL_ANGLE_framebuffer_blit"))
		{
			// glBlitFramebufferANGLE goes into aglx, a field separate from core
			// glBlitFramebuffer's aglw, so this block never replaces the core binding.
			flag &= this.llo<gae>("glBlitFramebufferANGLE", -1, out aglx, false);
			hasAngleFramebufferBlit = flag;
		}
		if (flag = HasExtension("GL_ANGLE_framebuffer_multisample"))
		{
			// ANGLE multisample storage uses ahdg, the core name uses ahde and the AMD advanced
			// variant uses ahdf. Each of these three fields is written by one lookup only, so none
			// rewrites another.
			flag &= this.llo<gro>("glRenderbufferStorageMultisampleANGLE", -1, out ahdg, false);
			hasAngleFramebufferMultisample = flag;
		}
		hasAnglePackReverseRowOrder = HasExtension("GL_ANGLE_pack_reverse_row_order");
		hasAngleProgramBinary = HasExtension("GL_ANGLE_program_binary");
		hasAngleTextureCompressionDxt3 = HasExtension("GL_ANGLE_texture_compression_dxt3");
		hasAngleTextureCompressionDxt5 = HasExtension("GL_ANGLE_texture_compression_dxt5");
		hasAngleTextureUsage = HasExtension("GL_ANGLE_texture_usage");
		if (flag = HasExtension("GL_ANGLE_translated_shader_source"))
		{
			flag &= this.llo<gkp>("glGetTranslatedShaderSourceANGLE", -1, out agwh, false);
			hasAngleTranslatedShaderSource = flag;
		}
		if (flag = HasExtension("GL_EXT_base_instance"))
		{
			// agpq, agpy and agqa are written only in this block, so hasExtBaseInstance alone
			// tells whether all three lookups returned true.
			flag &= this.llo<gdx>("glDrawArraysInstancedBaseInstanceEXT", -1, out agpq, false);
			flag &= this.llo<gef>("glDrawElementsInstancedBaseInstanceEXT", -1, out agpy, false);
			flag &= this.llo<geh>("glDrawElementsInstancedBaseVertexBaseInstanceEXT", -1, out agqa, false);
			hasExtBaseInstance = flag;
		}
		if (flag = HasExtension("GL_EXT_blend_func_extended"))
		{
			flag &= this.llo<fzf>("glBindFragDataLocationEXT", -1, out agky, false);
			flag &= this.llo<fzg>("glBindFragDataLocationIndexedEXT", -1, out agkz, false);
			flag &= this.llo<ghe>("glGetFragDataIndexEXT", -1, out agsw, false);
			hasExtBlendFuncExtended = flag;
		}
		if (flag = HasExtension("GL_EXT_buffer_storage"))
		{
			flag &= this.llo<gak>("glBufferStorageEXT", -1, out agmd, false);
			hasExtBufferStorage = flag;
		}
		if (flag = HasExtension("GL_EXT_clear_texture"))
		{
			flag &= this.llo<gay>("glClearTexImageEXT", -1, out agmr, false);
			flag &= this.llo<gaz>("glClearTexSubImageEXT", -1, out agms, false);
			hasExtClearTexture = flag;
		}
		if (flag = HasExtension("GL_EXT_clip_control"))
		{
			flag &= this.llo<gbb>("glClipControlEXT", -1, out agmu, false);
			hasExtClipControl = flag;
		}
		hasExtClipCullDistance = HasExtension("GL_EXT_clip_cull_distance");
		if (flag = HasExtension("GL_EXT_copy_image"))
		{
			// agng gets its first value here. GL_OES_copy_image and then glCopyImageSubData in the
			// version 3.2 block may rewrite it. hasExtCopyImage stays true even when the field was
			// last written under another name.
			flag &= this.llo<gbn>("glCopyImageSubDataEXT", -1, out agng, false);
			hasExtCopyImage = flag;
		}
		if (flag = HasExtension("GL_EXT_debug_label"))
		{
			// The EXT label functions use agtt and agyg, distinct from the KHR and 3.2 label
			// fields agts and ahac, so this block and GL_KHR_debug do not overwrite each other.
			flag &= this.llo<gib>("glGetObjectLabelEXT", -1, out agtt, false);
			flag &= this.llo<gmo>("glLabelObjectEXT", -1, out agyg, false);
			hasExtDebugLabel = flag;
		}
		if (flag = HasExtension("GL_EXT_debug_marker"))
		{
			// The three marker fields agxe, ahbe and ahct are written only here, so
			// hasExtDebugMarker fully describes them.
			flag &= this.llo<glm>("glInsertEventMarkerEXT", -1, out agxe, false);
			flag &= this.llo<gpm>("glPopGroupMarkerEXT", -1, out ahbe, false);
			flag &= this.llo<grb>("glPushGroupMarkerEXT", -1, out ahct, false);
			hasExtDebugMarker = flag;
		}
		hasExtDepthClamp = HasExtension("GL_EXT_depth_clamp");
		if (flag = HasExtension("GL_EXT_discard_framebuffer"))
		{
			flag &= this.llo<gdr>("glDiscardFramebufferEXT", -1, out agpk, false);
			hasExtDiscardFramebuffer = flag;
		}
		if (flag = HasExtension("GL_EXT_disjoint_timer_query"))
		{
			// These ten EXT query fields are separate from the core query fields (agkr, agop,
			// agqr, agru, agvc, agvg, agxv). GL_EXT_occlusion_query_boolean rewrites seven of them
			// later. agve, agvf and ahcu are looked up only here.
			flag &= this.llo<fyz>("glBeginQueryEXT", -1, out agks, false);
			flag &= this.llo<gcx>("glDeleteQueriesEXT", -1, out agoq, false);
			flag &= this.llo<gfa>("glEndQueryEXT", -1, out agqs, false);
			flag &= this.llo<ggd>("glGenQueriesEXT", -1, out agrv, false);
			flag &= this.llo<gjl>("glGetQueryivEXT", -1, out agvd, false);
			flag &= this.llo<gjm>("glGetQueryObjecti64vEXT", -1, out agve, false);
			flag &= this.llo<gjn>("glGetQueryObjectui64vEXT", -1, out agvf, false);
			flag &= this.llo<gjp>("glGetQueryObjectuivEXT", -1, out agvh, false);
			flag &= this.llo<gme>("glIsQueryEXT", -1, out agxw, false);
			flag &= this.llo<grc>("glQueryCounterEXT", -1, out ahcu, false);
			hasExtDisjointTimerQuery = flag;
		}
		if (flag = HasExtension("GL_EXT_draw_buffers_indexed"))
		{
			// These eight fields are shared with GL_OES_draw_buffers_indexed and the version 3.2
			// block. agpi, agqm and agxk are also shared with both viewport-array blocks. The
			// blocks run in this order: this one, NV viewport array, OES draw buffers indexed, OES
			// viewport array, version 3.2. The last one to run for a field decides what it holds,
			// while each block's flag reflects only its own lookups.
			flag &= this.llo<fzv>("glBlendEquationiEXT", -1, out aglo, false);
			flag &= this.llo<fzx>("glBlendEquationSeparateiEXT", -1, out aglq, false);
			flag &= this.llo<fzz>("glBlendFunciEXT", -1, out agls, false);
			flag &= this.llo<gab>("glBlendFuncSeparateiEXT", -1, out aglu, false);
			flag &= this.llo<gbd>("glColorMaskiEXT", -1, out agmw, false);
			flag &= this.llo<gdp>("glDisableiEXT", -1, out agpi, false);
			flag &= this.llo<geu>("glEnableiEXT", -1, out agqm, false);
			flag &= this.llo<gls>("glIsEnablediEXT", -1, out agxk, false);
			hasExtDrawBuffersIndexed = flag;
		}
		if (flag = HasExtension("GL_EXT_draw_elements_base_vertex"))
		{
			// agpv, agpz and agqe are rewritten by GL_OES_draw_elements_base_vertex and again by
			// the unsuffixed names in the version 3.2 block.
			flag &= this.llo<gec>("glDrawElementsBaseVertexEXT", -1, out agpv, false);
			flag &= this.llo<geg>("glDrawElementsInstancedBaseVertexEXT", -1, out agpz, false);
			flag &= this.llo<gel>("glDrawRangeElementsBaseVertexEXT", -1, out agqe, false);
			hasExtDrawElementsBaseVertex = flag;
		}
		if (flag = HasExtension("GL_EXT_draw_transform_feedback"))
		{
			// Both transform-feedback draw fields, agqf and agqg, are written only here.
			flag &= this.llo<gem>("glDrawTransformFeedbackEXT", -1, out agqf, false);
			flag &= this.llo<gen>("glDrawTransformFeedbackInstancedEXT", -1, out agqg, false);
			hasExtDrawTransformFeedback = flag;
		}
		if (flag = HasExtension("GL_EXT_EGL_image_storage"))
		{
			flag &= this.llo<geq>("glEGLImageTargetTexStorageEXT", -1, out agqj, false);
			hasExtEglImageStorage = flag;
		}
		hasExtEglImageStorageCompression = HasExtension("GL_EXT_EGL_image_storage_compression");
		if (flag = HasExtension("GL_EXT_external_buffer"))
		{
			flag &= this.llo<gal>("glBufferStorageExternalEXT", -1, out agme, false);
			flag &= this.llo<goh>("glNamedBufferStorageExternalEXT", -1, out agzz, false);
			hasExtExternalBuffer = flag;
		}
		if (flag = HasExtension("GL_EXT_fragment_shading_rate"))
		{
			// The four shading-rate fields here are bound in this block alone, apart from the NV
			// shading-rate-image fields further down, so this flag and that one are independent.
			flag &= this.llo<gfn>("glFramebufferShadingRateEXT", -1, out agrf, false);
			flag &= this.llo<ghg>("glGetFragmentShadingRatesEXT", -1, out agsy, false);
			flag &= this.llo<gsp>("glShadingRateCombinerOpsEXT", -1, out aheh, false);
			flag &= this.llo<gsq>("glShadingRateEXT", -1, out ahei, false);
			hasExtFragmentShadingRate = flag;
		}
		if (flag = HasExtension("GL_EXT_framebuffer_blit_layers"))
		{
			flag &= this.llo<gaf>("glBlitFramebufferLayerEXT", -1, out agly, false);
			flag &= this.llo<gag>("glBlitFramebufferLayersEXT", -1, out aglz, false);
			hasExtFramebufferBlitLayers = flag;
		}
		if (flag = HasExtension("GL_EXT_geometry_shader"))
		{
			// agrg is shared by three names: glFramebufferTextureEXT here, glFramebufferTextureOES
			// later, and glFramebufferTexture in the version 3.2 block.
			flag &= this.llo<gfo>("glFramebufferTextureEXT", -1, out agrg, false);
			hasExtGeometryShader = flag;
		}
		if (flag = HasExtension("GL_EXT_memory_object"))
		{
			// agwp and agwq are looked up again under the same names by GL_EXT_semaphore. When
			// both extensions are listed, the second lookup repeats the first, and each flag still
			// depends on its own result.
			flag &= this.llo<gam>("glBufferStorageMemEXT", -1, out agmf, false);
			flag &= this.llo<gcb>("glCreateMemoryObjectsEXT", -1, out agnu, false);
			flag &= this.llo<gcp>("glDeleteMemoryObjectsEXT", -1, out agoi, false);
			flag &= this.llo<ghu>("glGetMemoryObjectParameterivEXT", -1, out agtm, false);
			flag &= this.llo<gkx>("glGetUnsignedBytei_vEXT", -1, out agwp, false);
			flag &= this.llo<gky>("glGetUnsignedBytevEXT", -1, out agwq, false);
			flag &= this.llo<glw>("glIsMemoryObjectEXT", -1, out agxo, false);
			flag &= this.llo<gnz>("glMemoryObjectParameterivEXT", -1, out agzr, false);
			flag &= this.llo<guj>("glTexStorageMem2DEXT", -1, out ahgb, false);
			flag &= this.llo<guk>("glTexStorageMem2DMultisampleEXT", -1, out ahgc, false);
			flag &= this.llo<gul>("glTexStorageMem3DEXT", -1, out ahgd, false);
			flag &= this.llo<gum>("glTexStorageMem3DMultisampleEXT", -1, out ahge, false);
			hasExtMemoryObject = flag;
		}
		if (flag = HasExtension("GL_EXT_memory_object_fd"))
		{
			// hasExtMemoryObjectFd depends only on glImportMemoryFdEXT and is not combined with
			// hasExtMemoryObject. Code that needs both must test both flags.
			flag &= this.llo<glg>("glImportMemoryFdEXT", -1, out agwy, false);
			hasExtMemoryObjectFd = flag;
		}
		if (flag = HasExtension("GL_EXT_memory_object_win32"))
		{
			flag &= this.llo<glh>("glImportMemoryWin32HandleEXT", -1, out agwz, false);
			flag &= this.llo<gli>("glImportMemoryWin32NameEXT", -1, out agxa, false);
			hasExtMemoryObjectWin32 = flag;
		}
		if (flag = HasExtension("GL_EXT_multi_draw_arrays"))
		{
			flag &= this.llo<gob>("glMultiDrawArraysEXT", -1, out agzt, false);
			flag &= this.llo<god>("glMultiDrawElementsEXT", -1, out agzv, false);
			hasExtMultiDrawArrays = flag;
		}
		if (flag = HasExtension("GL_EXT_multi_draw_indirect"))
		{
			flag &= this.llo<goc>("glMultiDrawArraysIndirectEXT", -1, out agzu, false);
			// agzu and agzw differ from the multi-draw-arrays fields agzt and agzv, so the direct
			// and indirect multi-draw flags are independent.
			flag &= this.llo<goe>("glMultiDrawElementsIndirectEXT", -1, out agzw, false);
			hasExtMultiDrawIndirect = flag;
		}
		hasExtMultisampledCompatibility = HasExtension("GL_EXT_multisampled_compatibility");
		if (flag = HasExtension("GL_EXT_multisampled_render_to_texture"))
		{
			// agri is written only here. Core glFramebufferTexture2D keeps its own field, agrh.
			flag &= this.llo<gfq>("glFramebufferTexture2DMultisampleEXT", -1, out agri, false);
			hasExtMultisampledRenderToTexture = flag;
		}
		if (flag = HasExtension("GL_EXT_multiview_draw_buffers"))
		{
			// agps, agth and ahcx are bound only here. agps is a different field from core
			// glDrawBuffers (agpr) and glDrawBuffersNV (agpt).
			flag &= this.llo<gdz>("glDrawBuffersIndexedEXT", -1, out agps, false);
			flag &= this.llo<ghp>("glGetIntegeri_vEXT", -1, out agth, false);
			flag &= this.llo<grf>("glReadBufferIndexedEXT", -1, out ahcx, false);
			hasExtMultiviewDrawBuffers = flag;
		}
		if (flag = HasExtension("GL_EXT_occlusion_query_boolean"))
		{
			// These rebind the same fields as GL_EXT_disjoint_timer_query under the same names.
			// hasExtOcclusionQueryBoolean depends only on these seven, while hasExtDisjointTimerQuery also needs the 64-bit and counter
			// functions.
			flag &= this.llo<fyz>("glBeginQueryEXT", -1, out agks, false);
			flag &= this.llo<gcx>("glDeleteQueriesEXT", -1, out agoq, false);
			flag &= this.llo<gfa>("glEndQueryEXT", -1, out agqs, false);
			flag &= this.llo<ggd>("glGenQueriesEXT", -1, out agrv, false);
			flag &= this.llo<gjl>("glGetQueryivEXT", -1, out agvd, false);
			flag &= this.llo<gjp>("glGetQueryObjectuivEXT", -1, out agvh, false);
			flag &= this.llo<gme>("glIsQueryEXT", -1, out agxw, false);
			hasExtOcclusionQueryBoolean = flag;
		}
		if (flag = HasExtension("GL_EXT_polygon_offset_clamp"))
		{
			flag &= this.llo<gpk>("glPolygonOffsetClampEXT", -1, out ahbc, false);
			hasExtPolygonOffsetClamp = flag;
		}
		if (flag = HasExtension("GL_EXT_primitive_bounding_box"))
		{
			// ahbf is shared with glPrimitiveBoundingBoxOES and with the unsuffixed
			// glPrimitiveBoundingBox in the version 3.2 block.
			flag &= this.llo<gpn>("glPrimitiveBoundingBoxEXT", -1, out ahbf, false);
			hasExtPrimitiveBoundingBox = flag;
		}
		hasExtProtectedTextures = HasExtension("GL_EXT_protected_textures");
		hasExtPvrtcSRGB = HasExtension("GL_EXT_pvrtc_sRGB");
		if (flag = HasExtension("GL_EXT_raster_multisample"))
		{
			// ahcv is looked up again under this same name by GL_NV_framebuffer_mixed_samples, so
			// that block's flag also depends on this EXT function.
			flag &= this.llo<grd>("glRasterSamplesEXT", -1, out ahcv, false);
			hasExtRasterMultisample = flag;
		}
		hasExtReadFormatBgra = HasExtension("GL_EXT_read_format_bgra");
		hasExtRenderSnorm = HasExtension("GL_EXT_render_snorm");
		if (flag = HasExtension("GL_EXT_robustness"))
		{
			// agtc, agtp, agtq and ahcz are shared with GL_KHR_robustness and the IsVersionAtLeast(3, 2)
			// group. A later successful load overwrites the pointer bound here.
			flag &= this.llo<ghk>("glGetGraphicsResetStatusEXT", -1, out agtc, false);
			flag &= this.llo<ghx>("glGetnUniformfvEXT", -1, out agtp, false);
			flag &= this.llo<ghy>("glGetnUniformivEXT", -1, out agtq, false);
			// This block loads no uniform-uiv variant, so hasExtRobustness says nothing about
			// agtr. That field is written only by GL_KHR_robustness and the version 3.2 block.
			flag &= this.llo<grh>("glReadnPixelsEXT", -1, out ahcz, false);
			hasExtRobustness = flag;
		}
		if (flag = HasExtension("GL_EXT_semaphore"))
		{
			// This block repeats the agwp and agwq lookups of GL_EXT_memory_object.
			// hasExtSemaphore needs all nine names here and does not read hasExtMemoryObject.
			flag &= this.llo<gda>("glDeleteSemaphoresEXT", -1, out agot, false);
			flag &= this.llo<ggg>("glGenSemaphoresEXT", -1, out agry, false);
			flag &= this.llo<gjw>("glGetSemaphoreParameterui64vEXT", -1, out agvo, false);
			flag &= this.llo<gkx>("glGetUnsignedBytei_vEXT", -1, out agwp, false);
			flag &= this.llo<gky>("glGetUnsignedBytevEXT", -1, out agwq, false);
			flag &= this.llo<gmh>("glIsSemaphoreEXT", -1, out agxz, false);
			flag &= this.llo<gsl>("glSemaphoreParameterui64vEXT", -1, out ahed, false);
			flag &= this.llo<gsv>("glSignalSemaphoreEXT", -1, out ahen, false);
			flag &= this.llo<gyd>("glWaitSemaphoreEXT", -1, out ahjv, false);
			hasExtSemaphore = flag;
		}
		if (flag = HasExtension("GL_EXT_semaphore_fd"))
		{
			flag &= this.llo<glj>("glImportSemaphoreFdEXT", -1, out agxb, false);
			hasExtSemaphoreFd = flag;
		}
		if (flag = HasExtension("GL_EXT_semaphore_win32"))
		{
			flag &= this.llo<glk>("glImportSemaphoreWin32HandleEXT", -1, out agxc, false);
			flag &= this.llo<gll>("glImportSemaphoreWin32NameEXT", -1, out agxd, false);
			hasExtSemaphoreWin32 = flag;
		}
		if (flag = HasExtension("GL_EXT_separate_shader_objects"))
		{
			// Of these 43 lookups, the 33 program-uniform ones (ahbj, ahbk and the rest) share
			// fields with the unsuffixed names in the version 3.1 block, which runs later and
			// rewrites them when its gate passes. The ten pipeline functions here use their own
			// fields (agkk, agld, agoa, agoo, agrt, aguu, aguw, agxu, ahip, ahis), so the 3.1
			// block leaves them alone.
			flag &= this.llo<fyr>("glActiveShaderProgramEXT", -1, out agkk, false);
			flag &= this.llo<fzk>("glBindProgramPipelineEXT", -1, out agld, false);
			flag &= this.llo<gch>("glCreateShaderProgramvEXT", -1, out agoa, false);
			flag &= this.llo<gcv>("glDeleteProgramPipelinesEXT", -1, out agoo, false);
			flag &= this.llo<ggb>("glGenProgramPipelinesEXT", -1, out agrt, false);
			flag &= this.llo<gjc>("glGetProgramPipelineInfoLogEXT", -1, out aguu, false);
			flag &= this.llo<gje>("glGetProgramPipelineivEXT", -1, out aguw, false);
			flag &= this.llo<gmc>("glIsProgramPipelineEXT", -1, out agxu, false);
			flag &= this.llo<gpr>("glProgramUniform1fEXT", -1, out ahbj, false);
			flag &= this.llo<gps>("glProgramUniform1fvEXT", -1, out ahbk, false);
			flag &= this.llo<gpt>("glProgramUniform1iEXT", -1, out ahbl, false);
			flag &= this.llo<gpu>("glProgramUniform1ivEXT", -1, out ahbm, false);
			flag &= this.llo<gpv>("glProgramUniform1uiEXT", -1, out ahbn, false);
			flag &= this.llo<gpw>("glProgramUniform1uivEXT", -1, out ahbo, false);
			flag &= this.llo<gpx>("glProgramUniform2fEXT", -1, out ahbp, false);
			flag &= this.llo<gpy>("glProgramUniform2fvEXT", -1, out ahbq, false);
			flag &= this.llo<gpz>("glProgramUniform2iEXT", -1, out ahbr, false);
			flag &= this.llo<gqa>("glProgramUniform2ivEXT", -1, out ahbs, false);
			flag &= this.llo<gqb>("glProgramUniform2uiEXT", -1, out ahbt, false);
			flag &= this.llo<gqc>("glProgramUniform2uivEXT", -1, out ahbu, false);
			flag &= this.llo<gqd>("glProgramUniform3fEXT", -1, out ahbv, false);
			flag &= this.llo<gqe>("glProgramUniform3fvEXT", -1, out ahbw, false);
			flag &= this.llo<gqf>("glProgramUniform3iEXT", -1, out ahbx, false);
			flag &= this.llo<gqg>("glProgramUniform3ivEXT", -1, out ahby, false);
			flag &= this.llo<gqh>("glProgramUniform3uiEXT", -1, out ahbz, false);
			flag &= this.llo<gqi>("glProgramUniform3uivEXT", -1, out ahca, false);
			flag &= this.llo<gqj>("glProgramUniform4fEXT", -1, out ahcb, false);
			flag &= this.llo<gqk>("glProgramUniform4fvEXT", -1, out ahcc, false);
			flag &= this.llo<gql>("glProgramUniform4iEXT", -1, out ahcd, false);
			flag &= this.llo<gqm>("glProgramUniform4ivEXT", -1, out ahce, false);
			flag &= this.llo<gqn>("glProgramUniform4uiEXT", -1, out ahcf, false);
			flag &= this.llo<gqo>("glProgramUniform4uivEXT", -1, out ahcg, false);
			flag &= this.llo<gqr>("glProgramUniformMatrix2fvEXT", -1, out ahcj, false);
			flag &= this.llo<gqs>("glProgramUniformMatrix2x3fvEXT", -1, out ahck, false);
			flag &= this.llo<gqt>("glProgramUniformMatrix2x4fvEXT", -1, out ahcl, false);
			flag &= this.llo<gqu>("glProgramUniformMatrix3fvEXT", -1, out ahcm, false);
			flag &= this.llo<gqv>("glProgramUniformMatrix3x2fvEXT", -1, out ahcn, false);
			flag &= this.llo<gqw>("glProgramUniformMatrix3x4fvEXT", -1, out ahco, false);
			flag &= this.llo<gqx>("glProgramUniformMatrix4fvEXT", -1, out ahcp, false);
			flag &= this.llo<gqy>("glProgramUniformMatrix4x2fvEXT", -1, out ahcq, false);
			flag &= this.llo<gqz>("glProgramUniformMatrix4x3fvEXT", -1, out ahcr, false);
			flag &= this.llo<gwx>("glUseProgramStagesEXT", -1, out ahip, false);
			flag &= this.llo<gxa>("glValidateProgramPipelineEXT", -1, out ahis, false);
			hasExtSeparateShaderObjects = flag;
		}
		hasExtShaderFramebufferFetch = HasExtension("GL_EXT_shader_framebuffer_fetch");
		if (flag = HasExtension("GL_EXT_shader_framebuffer_fetch_non_coherent"))
		{
			flag &= this.llo<gfi>("glFramebufferFetchBarrierEXT", -1, out agra, false);
			hasExtShaderFramebufferFetchNonCoherent = flag;
		}
		hasExtShaderPixelLocalStorage = HasExtension("GL_EXT_shader_pixel_local_storage");
		if (flag = HasExtension("GL_EXT_shader_pixel_local_storage2"))
		{
			flag &= this.llo<gaw>("glClearPixelLocalStorageuiEXT", -1, out agmp, false);
			flag &= this.llo<gfk>("glFramebufferPixelLocalStorageSizeEXT", -1, out agrc, false);
			flag &= this.llo<ghj>("glGetFramebufferPixelLocalStorageSizeEXT", -1, out agtb, false);
			hasExtShaderPixelLocalStorage2 = flag;
		}
		if (flag = HasExtension("GL_EXT_sparse_texture"))
		{
			flag &= this.llo<gtu>("glTexPageCommitmentEXT", -1, out ahfm, false);
			hasExtSparseTexture = flag;
		}
		hasExtSRGB = HasExtension("GL_EXT_sRGB");
		hasExtSRGBWriteControl = HasExtension("GL_EXT_sRGB_write_control");
		if (flag = HasExtension("GL_EXT_tessellation_shader"))
		{
			// ahae is shared with glPatchParameteriOES and the version 3.2 glPatchParameteri. Of
			// the three blocks, the last one that runs decides what the field holds.
			flag &= this.llo<gom>("glPatchParameteriEXT", -1, out ahae, false);
			hasExtTessellationShader = flag;
		}
		if (flag = HasExtension("GL_EXT_texture_border_clamp"))
		{
			// The eight integer border-clamp fields here are rewritten by
			// GL_OES_texture_border_clamp and then by the version 3.2 block, each under its own
			// suffix.
			flag &= this.llo<gjs>("glGetSamplerParameterIivEXT", -1, out agvk, false);
			flag &= this.llo<gjt>("glGetSamplerParameterIuivEXT", -1, out agvl, false);
			flag &= this.llo<gkj>("glGetTexParameterIivEXT", -1, out agwb, false);
			flag &= this.llo<gkk>("glGetTexParameterIuivEXT", -1, out agwc, false);
			flag &= this.llo<grx>("glSamplerParameterIivEXT", -1, out ahdp, false);
			flag &= this.llo<gry>("glSamplerParameterIuivEXT", -1, out ahdq, false);
			flag &= this.llo<gtz>("glTexParameterIivEXT", -1, out ahfr, false);
			flag &= this.llo<gua>("glTexParameterIuivEXT", -1, out ahfs, false);
			hasExtTextureBorderClamp = flag;
		}
		if (flag = HasExtension("GL_EXT_texture_buffer"))
		{
			// ahfh and ahfi are rewritten by GL_OES_texture_buffer and by glTexBuffer and
			// glTexBufferRange in the version 3.2 block.
			flag &= this.llo<gtp>("glTexBufferEXT", -1, out ahfh, false);
			flag &= this.llo<gtq>("glTexBufferRangeEXT", -1, out ahfi, false);
			hasExtTextureBuffer = flag;
		}
		hasExtTextureCompressionAstcDecodeMode = HasExtension("GL_EXT_texture_compression_astc_decode_mode");
		hasExtTextureCompressionBptc = HasExtension("GL_EXT_texture_compression_bptc");
		hasExtTextureCompressionDxt1 = HasExtension("GL_EXT_texture_compression_dxt1");
		hasExtTextureCompressionRgtc = HasExtension("GL_EXT_texture_compression_rgtc");
		hasExtTextureCompressionS3tc = HasExtension("GL_EXT_texture_compression_s3tc");
		hasExtTextureCompressionS3tcSrgb = HasExtension("GL_EXT_texture_compression_s3tc_srgb");
		hasExtTextureCubeMapArray = HasExtension("GL_EXT_texture_cube_map_array");
		hasExtTextureFilterAnisotropic = HasExtension("GL_EXT_texture_filter_anisotropic");
		hasExtTextureFilterMinmax = HasExtension("GL_EXT_texture_filter_minmax");
		hasExtTextureFormatBgra8888 = HasExtension("GL_EXT_texture_format_BGRA8888");
		hasExtTextureFormatSRGBOverride = HasExtension("GL_EXT_texture_format_sRGB_override");
		hasExtTextureMirrorClampToEdge = HasExtension("GL_EXT_texture_mirror_clamp_to_edge");
		hasExtTextureNorm16 = HasExtension("GL_EXT_texture_norm16");
		hasExtTextureSRGBDecode = HasExtension("GL_EXT_texture_sRGB_decode");
		hasExtTextureSRGBR8 = HasExtension("GL_EXT_texture_sRGB_R8");
		hasExtTextureSRGBRg8 = HasExtension("GL_EXT_texture_sRGB_RG8");
		if (flag = HasExtension("GL_EXT_texture_storage"))
		{
			// ahfu is bound only here. The core glTexStorage2D and glTexStorage3D use ahfv and
			// ahfx, so this block adds the 1D entry without touching them.
			flag &= this.llo<guc>("glTexStorage1DEXT", -1, out ahfu, false);
			hasExtTextureStorage = flag;
		}
		if (flag = HasExtension("GL_EXT_texture_storage_compression"))
		{
			// ahfz and ahga are separate from the core texture-storage fields, so a driver lacking
			// this extension still keeps the core 2D and 3D storage bindings.
			flag &= this.llo<guh>("glTexStorageAttribs2DEXT", -1, out ahfz, false);
			flag &= this.llo<gui>("glTexStorageAttribs3DEXT", -1, out ahga, false);
			hasExtTextureStorageCompression = flag;
		}
		if (flag = HasExtension("GL_EXT_texture_view"))
		{
			// Unlike most EXT and OES pairs here, the two texture-view functions go into separate
			// fields, ahgi here and ahgj in the OES block. Both can stay bound at once.
			flag &= this.llo<guq>("glTextureViewEXT", -1, out ahgi, false);
			hasExtTextureView = flag;
		}
		if (flag = HasExtension("GL_EXT_win32_keyed_mutex"))
		{
			flag &= this.llo<fyp>("glAcquireKeyedMutexWin32EXT", -1, out agki, false);
			flag &= this.llo<grj>("glReleaseKeyedMutexWin32EXT", -1, out ahdb, false);
			hasExtWin32KeyedMutex = flag;
		}
		if (flag = HasExtension("GL_EXT_window_rectangles"))
		{
			flag &= this.llo<gyh>("glWindowRectanglesEXT", -1, out ahjz, false);
			hasExtWindowRectangles = flag;
		}
		hasExtYuvTarget = HasExtension("GL_EXT_YUV_target");
		hasIntelBlackholeRender = HasExtension("GL_INTEL_blackhole_render");
		hasIntelConservativeRasterization = HasExtension("GL_INTEL_conservative_rasterization");
		if (flag = HasExtension("GL_INTEL_framebuffer_CMAA"))
		{
			flag &= this.llo<fyt>("glApplyFramebufferAttachmentCMAAINTEL", -1, out agkm, false);
			hasIntelFramebufferCmaa = flag;
		}
		if (flag = HasExtension("GL_INTEL_performance_query"))
		{
			// All ten Intel query lookups feed hasIntelPerformanceQuery, and no other block binds
			// any of their fields.
			flag &= this.llo<fyx>("glBeginPerfQueryINTEL", -1, out agkq, false);
			flag &= this.llo<gcc>("glCreatePerfQueryINTEL", -1, out agnv, false);
			flag &= this.llo<gcs>("glDeletePerfQueryINTEL", -1, out agol, false);
			flag &= this.llo<gey>("glEndPerfQueryINTEL", -1, out agqq, false);
			flag &= this.llo<gha>("glGetFirstPerfQueryIdINTEL", -1, out agss, false);
			flag &= this.llo<ghw>("glGetNextPerfQueryIdINTEL", -1, out agto, false);
			flag &= this.llo<gim>("glGetPerfCounterInfoINTEL", -1, out ague, false);
			flag &= this.llo<git>("glGetPerfQueryDataINTEL", -1, out agul, false);
			flag &= this.llo<giu>("glGetPerfQueryIdByNameINTEL", -1, out agum, false);
			flag &= this.llo<giv>("glGetPerfQueryInfoINTEL", -1, out agun, false);
			hasIntelPerformanceQuery = flag;
		}
		if (flag = HasExtension("GL_KHR_blend_equation_advanced"))
		{
			// agll is first written here. GL_NV_blend_equation_advanced and then the version 3.2
			// glBlendBarrier rewrite it, in that order.
			flag &= this.llo<fzs>("glBlendBarrierKHR", -1, out agll, false);
			hasKhrBlendEquationAdvanced = flag;
		}
		hasKhrBlendEquationAdvancedCoherent = HasExtension("GL_KHR_blend_equation_advanced_coherent");
		hasKhrContextFlushControl = HasExtension("GL_KHR_context_flush_control");
		if (flag = HasExtension("GL_KHR_debug"))
		{
			// These fields are shared with the unsuffixed debug functions in the IsVersionAtLeast(3, 2) group,
			// which run later and rebind them when that gate passes. hasKhrDebug alone still lets
			// ReadIntState query the driver when hasVersion32 ends up false.
			flag &= this.llo<gcj>("glDebugMessageCallbackKHR", -1, out agoc, false);
			flag &= this.llo<gck>("glDebugMessageControlKHR", -1, out agod, false);
			flag &= this.llo<gcl>("glDebugMessageInsertKHR", -1, out agoe, false);
			// agsp, written here, is what InvokeWithBuffers, and so FetchDebugMessages, calls
			// through unless the version 3.2 block rewrites it later.
			flag &= this.llo<ggx>("glGetDebugMessageLogKHR", -1, out agsp, false);
			flag &= this.llo<gia>("glGetObjectLabelKHR", -1, out agts, false);
			flag &= this.llo<gic>("glGetObjectPtrLabelKHR", -1, out agtu, false);
			flag &= this.llo<giw>("glGetPointervKHR", -1, out aguo, false);
			flag &= this.llo<gok>("glObjectLabelKHR", -1, out ahac, false);
			flag &= this.llo<gol>("glObjectPtrLabelKHR", -1, out ahad, false);
			flag &= this.llo<gpl>("glPopDebugGroupKHR", -1, out ahbd, false);
			flag &= this.llo<gra>("glPushDebugGroupKHR", -1, out ahcs, false);
			hasKhrDebug = flag;
		}
		hasKhrNoError = HasExtension("GL_KHR_no_error");
		if (flag = HasExtension("GL_KHR_parallel_shader_compile"))
		{
			flag &= this.llo<gnw>("glMaxShaderCompilerThreadsKHR", -1, out agzo, false);
			hasKhrParallelShaderCompile = flag;
		}
		if (flag = HasExtension("GL_KHR_robustness"))
		{
			// KHR adds glGetnUniformuivKHR (agtr), which the EXT block lacks. The other four
			// fields are the ones GL_EXT_robustness wrote, and this block runs later, so the KHR
			// names replace the EXT ones when both extensions are listed.
			flag &= this.llo<ghk>("glGetGraphicsResetStatusKHR", -1, out agtc, false);
			flag &= this.llo<ghx>("glGetnUniformfvKHR", -1, out agtp, false);
			flag &= this.llo<ghy>("glGetnUniformivKHR", -1, out agtq, false);
			flag &= this.llo<ghz>("glGetnUniformuivKHR", -1, out agtr, false);
			flag &= this.llo<grh>("glReadnPixelsKHR", -1, out ahcz, false);
			hasKhrRobustness = flag;
		}
		hasKhrShaderSubgroup = HasExtension("GL_KHR_shader_subgroup");
		hasKhrTextureCompressionAstcHdr = HasExtension("GL_KHR_texture_compression_astc_hdr");
		hasKhrTextureCompressionAstcLdr = HasExtension("GL_KHR_texture_compression_astc_ldr");
		if (flag = HasExtension("GL_NV_bindless_texture"))
		{
			// All thirteen fields here are written by no other block, so hasNvBindlessTexture
			// alone describes whether their lookups returned true.
			flag &= this.llo<ghl>("glGetImageHandleNV", -1, out agtd, false);
			flag &= this.llo<gkm>("glGetTextureHandleNV", -1, out agwe, false);
			flag &= this.llo<gkn>("glGetTextureSamplerHandleNV", -1, out agwf, false);
			flag &= this.llo<glv>("glIsImageHandleResidentNV", -1, out agxn, false);
			flag &= this.llo<gml>("glIsTextureHandleResidentNV", -1, out agyd, false);
			flag &= this.llo<gmr>("glMakeImageHandleNonResidentNV", -1, out agyj, false);
			flag &= this.llo<gms>("glMakeImageHandleResidentNV", -1, out agyk, false);
			flag &= this.llo<gmt>("glMakeTextureHandleNonResidentNV", -1, out agyl, false);
			flag &= this.llo<gmu>("glMakeTextureHandleResidentNV", -1, out agym, false);
			flag &= this.llo<gqp>("glProgramUniformHandleui64NV", -1, out ahch, false);
			flag &= this.llo<gqq>("glProgramUniformHandleui64vNV", -1, out ahci, false);
			flag &= this.llo<gwj>("glUniformHandleui64NV", -1, out ahib, false);
			flag &= this.llo<gwk>("glUniformHandleui64vNV", -1, out ahic, false);
			hasNvBindlessTexture = flag;
		}
		if (flag = HasExtension("GL_NV_blend_equation_advanced"))
		{
			// agll is also bound by GL_KHR_blend_equation_advanced and by glBlendBarrier in the
			// IsVersionAtLeast(3, 2) group. The last successful lookup wins.
			flag &= this.llo<fzs>("glBlendBarrierNV", -1, out agll, false);
			// aglv is written only here. A false hasNvBlendEquationAdvanced can therefore come
			// from either of the two lookups.
			flag &= this.llo<gac>("glBlendParameteriNV", -1, out aglv, false);
			hasNvBlendEquationAdvanced = flag;
		}
		hasNvBlendEquationAdvancedCoherent = HasExtension("GL_NV_blend_equation_advanced_coherent");
		hasNvBlendMinmaxFactor = HasExtension("GL_NV_blend_minmax_factor");
		if (flag = HasExtension("GL_NV_clip_space_w_scaling"))
		{
			flag &= this.llo<gyb>("glViewportPositionWScaleNV", -1, out ahjt, false);
			hasNvClipSpaceWScaling = flag;
		}
		if (flag = HasExtension("GL_NV_conditional_render"))
		{
			flag &= this.llo<fyv>("glBeginConditionalRenderNV", -1, out agko, false);
			flag &= this.llo<gew>("glEndConditionalRenderNV", -1, out agqo, false);
			hasNvConditionalRender = flag;
		}
		if (flag = HasExtension("GL_NV_conservative_raster"))
		{
			// ahfe is written only here, and hasNvConservativeRasterPreSnap just below is a plain
			// name check that loads nothing.
			flag &= this.llo<gtm>("glSubpixelPrecisionBiasNV", -1, out ahfe, false);
			hasNvConservativeRaster = flag;
		}
		hasNvConservativeRasterPreSnap = HasExtension("GL_NV_conservative_raster_pre_snap");
		if (flag = HasExtension("GL_NV_conservative_raster_pre_snap_triangles"))
		{
			flag &= this.llo<gbl>("glConservativeRasterParameteriNV", -1, out agne, false);
			hasNvConservativeRasterPreSnapTriangles = flag;
		}
		if (flag = HasExtension("GL_NV_coverage_sample"))
		{
			flag &= this.llo<gbt>("glCoverageMaskNV", -1, out agnm, false);
			flag &= this.llo<gbw>("glCoverageOperationNV", -1, out agnp, false);
			hasNvCoverageSample = flag;
		}
		hasNvDepthNonlinear = HasExtension("GL_NV_depth_nonlinear");
		if (flag = HasExtension("GL_NV_draw_buffers"))
		{
			// glDrawBuffersNV goes into agpt, apart from core agpr and the EXT indexed agps, so
			// loading it changes neither.
			flag &= this.llo<gea>("glDrawBuffersNV", -1, out agpt, false);
			hasNvDrawBuffers = flag;
		}
		if (flag = HasExtension("GL_NV_draw_vulkan_image"))
		{
			flag &= this.llo<geo>("glDrawVkImageNV", -1, out agqh, false);
			flag &= this.llo<gle>("glGetVkProcAddrNV", -1, out agww, false);
			flag &= this.llo<gsw>("glSignalVkFenceNV", -1, out aheo, false);
			flag &= this.llo<gsx>("glSignalVkSemaphoreNV", -1, out ahep, false);
			flag &= this.llo<gyf>("glWaitVkSemaphoreNV", -1, out ahjx, false);
			hasNvDrawVulkanImage = flag;
		}
		if (flag = HasExtension("GL_NV_fence"))
		{
			// The seven fence fields are NV-only and separate from the core sync fields (agqu,
			// agmt, agov, agvx, agyb, ahjw). This flag therefore says nothing about the core sync
			// functions.
			flag &= this.llo<gcn>("glDeleteFencesNV", -1, out agog, false);
			flag &= this.llo<gfe>("glFinishFenceNV", -1, out agqw, false);
			flag &= this.llo<gfw>("glGenFencesNV", -1, out agro, false);
			flag &= this.llo<ggz>("glGetFenceivNV", -1, out agsr, false);
			flag &= this.llo<glt>("glIsFenceNV", -1, out agxl, false);
			flag &= this.llo<gsm>("glSetFenceNV", -1, out ahee, false);
			flag &= this.llo<gtn>("glTestFenceNV", -1, out ahff, false);
			hasNvFence = flag;
		}
		hasNvFillRectangle = HasExtension("GL_NV_fill_rectangle");
		if (flag = HasExtension("GL_NV_fragment_coverage_to_color"))
		{
			flag &= this.llo<gfh>("glFragmentCoverageColorNV", -1, out agqz, false);
			hasNvFragmentCoverageToColor = flag;
		}
		if (flag = HasExtension("GL_NV_framebuffer_mixed_samples"))
		{
			flag &= this.llo<gbu>("glCoverageModulationNV", -1, out agnn, false);
			flag &= this.llo<gbv>("glCoverageModulationTableNV", -1, out agno, false);
			flag &= this.llo<ggw>("glGetCoverageModulationTableNV", -1, out agso, false);
			// ahcv is the same field that GL_EXT_raster_multisample binds. hasNvFramebufferMixedSamples therefore needs
			// that EXT-named function as well as the NV ones.
			flag &= this.llo<grd>("glRasterSamplesEXT", -1, out ahcv, false);
			hasNvFramebufferMixedSamples = flag;
		}
		if (flag = HasExtension("GL_NV_gpu_shader5"))
		{
			// All seventeen 64-bit uniform fields are bound only here, separate from the 32-bit
			// core uniform fields, so hasNvGpuShader5 alone governs them.
			flag &= this.llo<gks>("glGetUniformi64vNV", -1, out agwk, false);
			flag &= this.llo<gux>("glUniform1i64NV", -1, out ahgp, false);
			flag &= this.llo<guy>("glUniform1i64vNV", -1, out ahgq, false);
			flag &= this.llo<gvb>("glUniform1ui64NV", -1, out ahgt, false);
			flag &= this.llo<gvc>("glUniform1ui64vNV", -1, out ahgu, false);
			flag &= this.llo<gvh>("glUniform2i64NV", -1, out ahgz, false);
			flag &= this.llo<gvi>("glUniform2i64vNV", -1, out ahha, false);
			flag &= this.llo<gvl>("glUniform2ui64NV", -1, out ahhd, false);
			flag &= this.llo<gvm>("glUniform2ui64vNV", -1, out ahhe, false);
			flag &= this.llo<gvr>("glUniform3i64NV", -1, out ahhj, false);
			flag &= this.llo<gvs>("glUniform3i64vNV", -1, out ahhk, false);
			flag &= this.llo<gvv>("glUniform3ui64NV", -1, out ahhn, false);
			flag &= this.llo<gvw>("glUniform3ui64vNV", -1, out ahho, false);
			flag &= this.llo<gwb>("glUniform4i64NV", -1, out ahht, false);
			flag &= this.llo<gwc>("glUniform4i64vNV", -1, out ahhu, false);
			flag &= this.llo<gwf>("glUniform4ui64NV", -1, out ahhx, false);
			flag &= this.llo<gwg>("glUniform4ui64vNV", -1, out ahhy, false);
			hasNvGpuShader5 = flag;
		}
		if (flag = HasExtension("GL_NV_internalformat_sample_query"))
		{
			flag &= this.llo<ghs>("glGetInternalformatSampleivNV", -1, out agtk, false);
			hasNvInternalformatSampleQuery = flag;
		}
		if (flag = HasExtension("GL_NV_memory_attachment"))
		{
			// These four lookups mix buffer, texture and memory-object entry points. All four must
			// return true for hasNvMemoryAttachment, and none of their fields is shared with
			// another block.
			flag &= this.llo<gah>("glBufferAttachMemoryNV", -1, out agma, false);
			flag &= this.llo<ght>("glGetMemoryObjectDetachedResourcesuivNV", -1, out agtl, false);
			flag &= this.llo<grp>("glResetMemoryObjectParameterNV", -1, out ahdh, false);
			flag &= this.llo<gto>("glTexAttachMemoryNV", -1, out ahfg, false);
			hasNvMemoryAttachment = flag;
		}
		if (flag = HasExtension("GL_NV_memory_object_sparse"))
		{
			flag &= this.llo<gaj>("glBufferPageCommitmentMemNV", -1, out agmc, false);
			flag &= this.llo<gtv>("glTexPageCommitmentMemNV", -1, out ahfn, false);
			hasNvMemoryObjectSparse = flag;
		}
		if (flag = HasExtension("GL_NV_mesh_shader"))
		{
			// The four mesh-task fields are written only in this block.
			flag &= this.llo<gei>("glDrawMeshTasksIndirectNV", -1, out agqb, false);
			flag &= this.llo<gej>("glDrawMeshTasksNV", -1, out agqc, false);
			flag &= this.llo<gof>("glMultiDrawMeshTasksIndirectCountNV", -1, out agzx, false);
			flag &= this.llo<gog>("glMultiDrawMeshTasksIndirectNV", -1, out agzy, false);
			hasNvMeshShader = flag;
		}
		if (flag = HasExtension("GL_NV_path_rendering"))
		{
			// hasNvPathRendering needs all 76 names, including EXT-suffixed matrix functions such
			// as glMatrixLoadfEXT that only this block loads. A driver missing any single one
			// leaves the flag false, while the other fields keep what llo wrote.
			flag &= this.llo<gbo>("glCopyPathNV", -1, out agnh, false);
			flag &= this.llo<gbx>("glCoverFillPathInstancedNV", -1, out agnq, false);
			flag &= this.llo<gby>("glCoverFillPathNV", -1, out agnr, false);
			flag &= this.llo<gbz>("glCoverStrokePathInstancedNV", -1, out agns, false);
			flag &= this.llo<gca>("glCoverStrokePathNV", -1, out agnt, false);
			flag &= this.llo<gcq>("glDeletePathsNV", -1, out agoj, false);
			flag &= this.llo<gfy>("glGenPathsNV", -1, out agrq, false);
			flag &= this.llo<gid>("glGetPathCommandsNV", -1, out agtv, false);
			flag &= this.llo<gie>("glGetPathCoordsNV", -1, out agtw, false);
			flag &= this.llo<gif>("glGetPathDashArrayNV", -1, out agtx, false);
			flag &= this.llo<gig>("glGetPathLengthNV", -1, out agty, false);
			flag &= this.llo<gih>("glGetPathMetricRangeNV", -1, out agtz, false);
			flag &= this.llo<gii>("glGetPathMetricsNV", -1, out agua, false);
			flag &= this.llo<gij>("glGetPathParameterfvNV", -1, out agub, false);
			flag &= this.llo<gik>("glGetPathParameterivNV", -1, out aguc, false);
			flag &= this.llo<gil>("glGetPathSpacingNV", -1, out agud, false);
			flag &= this.llo<gjf>("glGetProgramResourcefvNV", -1, out agux, false);
			flag &= this.llo<gln>("glInterpolatePathsNV", -1, out agxf, false);
			flag &= this.llo<glx>("glIsPathNV", -1, out agxp, false);
			flag &= this.llo<gly>("glIsPointInFillPathNV", -1, out agxq, false);
			flag &= this.llo<glz>("glIsPointInStrokePathNV", -1, out agxr, false);
			flag &= this.llo<gmx>("glMatrixFrustumEXT", -1, out agyp, false);
			flag &= this.llo<gmy>("glMatrixLoad3x2fNV", -1, out agyq, false);
			flag &= this.llo<gmz>("glMatrixLoad3x3fNV", -1, out agyr, false);
			flag &= this.llo<gna>("glMatrixLoaddEXT", -1, out agys, false);
			flag &= this.llo<gnb>("glMatrixLoadfEXT", -1, out agyt, false);
			flag &= this.llo<gnc>("glMatrixLoadIdentityEXT", -1, out agyu, false);
			flag &= this.llo<gnd>("glMatrixLoadTranspose3x3fNV", -1, out agyv, false);
			flag &= this.llo<gne>("glMatrixLoadTransposedEXT", -1, out agyw, false);
			flag &= this.llo<gnf>("glMatrixLoadTransposefEXT", -1, out agyx, false);
			flag &= this.llo<gng>("glMatrixMult3x2fNV", -1, out agyy, false);
			flag &= this.llo<gnh>("glMatrixMult3x3fNV", -1, out agyz, false);
			flag &= this.llo<gni>("glMatrixMultdEXT", -1, out agza, false);
			flag &= this.llo<gnj>("glMatrixMultfEXT", -1, out agzb, false);
			flag &= this.llo<gnk>("glMatrixMultTranspose3x3fNV", -1, out agzc, false);
			flag &= this.llo<gnl>("glMatrixMultTransposedEXT", -1, out agzd, false);
			flag &= this.llo<gnm>("glMatrixMultTransposefEXT", -1, out agze, false);
			flag &= this.llo<gnn>("glMatrixOrthoEXT", -1, out agzf, false);
			flag &= this.llo<gno>("glMatrixPopEXT", -1, out agzg, false);
			flag &= this.llo<gnp>("glMatrixPushEXT", -1, out agzh, false);
			flag &= this.llo<gnq>("glMatrixRotatedEXT", -1, out agzi, false);
			flag &= this.llo<gnr>("glMatrixRotatefEXT", -1, out agzj, false);
			flag &= this.llo<gns>("glMatrixScaledEXT", -1, out agzk, false);
			flag &= this.llo<gnt>("glMatrixScalefEXT", -1, out agzl, false);
			flag &= this.llo<gnu>("glMatrixTranslatedEXT", -1, out agzm, false);
			flag &= this.llo<gnv>("glMatrixTranslatefEXT", -1, out agzn, false);
			flag &= this.llo<gon>("glPathCommandsNV", -1, out ahaf, false);
			flag &= this.llo<goo>("glPathCoordsNV", -1, out ahag, false);
			flag &= this.llo<gop>("glPathCoverDepthFuncNV", -1, out ahah, false);
			flag &= this.llo<goq>("glPathDashArrayNV", -1, out ahai, false);
			flag &= this.llo<gor>("glPathGlyphIndexArrayNV", -1, out ahaj, false);
			flag &= this.llo<gos>("glPathGlyphIndexRangeNV", -1, out ahak, false);
			flag &= this.llo<got>("glPathGlyphRangeNV", -1, out ahal, false);
			flag &= this.llo<gou>("glPathGlyphsNV", -1, out aham, false);
			flag &= this.llo<gov>("glPathMemoryGlyphIndexArrayNV", -1, out ahan, false);
			flag &= this.llo<gow>("glPathParameterfNV", -1, out ahao, false);
			flag &= this.llo<gox>("glPathParameterfvNV", -1, out ahap, false);
			flag &= this.llo<goy>("glPathParameteriNV", -1, out ahaq, false);
			flag &= this.llo<goz>("glPathParameterivNV", -1, out ahar, false);
			flag &= this.llo<gpa>("glPathStencilDepthOffsetNV", -1, out ahas, false);
			flag &= this.llo<gpb>("glPathStencilFuncNV", -1, out ahat, false);
			flag &= this.llo<gpc>("glPathStringNV", -1, out ahau, false);
			flag &= this.llo<gpd>("glPathSubCommandsNV", -1, out ahav, false);
			flag &= this.llo<gpe>("glPathSubCoordsNV", -1, out ahaw, false);
			flag &= this.llo<gph>("glPointAlongPathNV", -1, out ahaz, false);
			flag &= this.llo<gpq>("glProgramPathFragmentInputGenNV", -1, out ahbi, false);
			flag &= this.llo<gsy>("glStencilFillPathInstancedNV", -1, out aheq, false);
			flag &= this.llo<gsz>("glStencilFillPathNV", -1, out aher, false);
			flag &= this.llo<gtg>("glStencilStrokePathInstancedNV", -1, out ahey, false);
			flag &= this.llo<gth>("glStencilStrokePathNV", -1, out ahez, false);
			flag &= this.llo<gti>("glStencilThenCoverFillPathInstancedNV", -1, out ahfa, false);
			flag &= this.llo<gtj>("glStencilThenCoverFillPathNV", -1, out ahfb, false);
			flag &= this.llo<gtk>("glStencilThenCoverStrokePathInstancedNV", -1, out ahfc, false);
			flag &= this.llo<gtl>("glStencilThenCoverStrokePathNV", -1, out ahfd, false);
			flag &= this.llo<gut>("glTransformPathNV", -1, out ahgl, false);
			flag &= this.llo<gyg>("glWeightPathsNV", -1, out ahjy, false);
			hasNvPathRendering = flag;
		}
		hasNvPathRenderingSharedEdge = HasExtension("GL_NV_path_rendering_shared_edge");
		if (flag = HasExtension("GL_NV_polygon_mode"))
		{
			flag &= this.llo<gpi>("glPolygonModeNV", -1, out ahba, false);
			hasNvPolygonMode = flag;
		}
		hasNvPrimitiveShadingRate = HasExtension("GL_NV_primitive_shading_rate");
		if (flag = HasExtension("GL_NV_read_buffer"))
		{
			// glReadBufferNV uses ahcy, separate from core glReadBuffer's ahcw.
			flag &= this.llo<grg>("glReadBufferNV", -1, out ahcy, false);
			hasNvReadBuffer = flag;
		}
		hasNvRepresentativeFragmentTest = HasExtension("GL_NV_representative_fragment_test");
		if (flag = HasExtension("GL_NV_sample_locations"))
		{
			// agre, ahaa and ahdi belong to this block alone.
			flag &= this.llo<gfm>("glFramebufferSampleLocationsfvNV", -1, out agre, false);
			flag &= this.llo<goi>("glNamedFramebufferSampleLocationsfvNV", -1, out ahaa, false);
			flag &= this.llo<grq>("glResolveDepthValuesNV", -1, out ahdi, false);
			hasNvSampleLocations = flag;
		}
		if (flag = HasExtension("GL_NV_scissor_exclusive"))
		{
			flag &= this.llo<gsd>("glScissorExclusiveArrayvNV", -1, out ahdv, false);
			flag &= this.llo<gse>("glScissorExclusiveNV", -1, out ahdw, false);
			hasNvScissorExclusive = flag;
		}
		hasNvShaderSubgroupPartitioned = HasExtension("GL_NV_shader_subgroup_partitioned");
		if (flag = HasExtension("GL_NV_shading_rate_image"))
		{
			// All seven shading-rate-image fields are written only here.
			flag &= this.llo<fzn>("glBindShadingRateImageNV", -1, out aglg, false);
			flag &= this.llo<gkb>("glGetShadingRateImagePaletteNV", -1, out agvt, false);
			flag &= this.llo<gkc>("glGetShadingRateSampleLocationivNV", -1, out agvu, false);
			flag &= this.llo<gsr>("glShadingRateImageBarrierNV", -1, out ahej, false);
			flag &= this.llo<gss>("glShadingRateImagePaletteNV", -1, out ahek, false);
			flag &= this.llo<gst>("glShadingRateSampleOrderCustomNV", -1, out ahel, false);
			flag &= this.llo<gsu>("glShadingRateSampleOrderNV", -1, out ahem, false);
			hasNvShadingRateImage = flag;
		}
		hasNvSRGBFormats = HasExtension("GL_NV_sRGB_formats");
		hasNvTextureBorderClamp = HasExtension("GL_NV_texture_border_clamp");
		if (flag = HasExtension("GL_NV_timeline_semaphore"))
		{
			// These three fields are separate from the GL_EXT_semaphore ones, so
			// hasNvTimelineSemaphore does not depend on that extension's lookups.
			flag &= this.llo<gce>("glCreateSemaphoresNV", -1, out agnx, false);
			flag &= this.llo<gjv>("glGetSemaphoreParameterivNV", -1, out agvn, false);
			flag &= this.llo<gsk>("glSemaphoreParameterivNV", -1, out ahec, false);
			hasNvTimelineSemaphore = flag;
		}
		if (flag = HasExtension("GL_NV_viewport_array"))
		{
			// The NV depth-range, float-index, scissor and viewport array functions have their own
			// fields (agpb, agpe, agst, ahdt, ahdx, ahdz, ahjn, ahjp, ahjr), distinct from the OES
			// viewport block's. The three enable and disable fields are the only ones shared.
			flag &= this.llo<gdi>("glDepthRangeArrayfvNV", -1, out agpb, false);
			flag &= this.llo<gdl>("glDepthRangeIndexedfNV", -1, out agpe, false);
			// agpi, agqm and agxk are also bound by the EXT and OES draw_buffers_indexed groups,
			// the OES viewport group and the IsVersionAtLeast(3, 2) group. The field ends up holding the
			// pointer from the last group that ran.
			flag &= this.llo<gdp>("glDisableiNV", -1, out agpi, false);
			flag &= this.llo<geu>("glEnableiNV", -1, out agqm, false);
			flag &= this.llo<ghb>("glGetFloati_vNV", -1, out agst, false);
			flag &= this.llo<gls>("glIsEnablediNV", -1, out agxk, false);
			flag &= this.llo<gsb>("glScissorArrayvNV", -1, out ahdt, false);
			flag &= this.llo<gsf>("glScissorIndexedNV", -1, out ahdx, false);
			flag &= this.llo<gsh>("glScissorIndexedvNV", -1, out ahdz, false);
			flag &= this.llo<gxv>("glViewportArrayvNV", -1, out ahjn, false);
			flag &= this.llo<gxx>("glViewportIndexedfNV", -1, out ahjp, false);
			flag &= this.llo<gxz>("glViewportIndexedfvNV", -1, out ahjr, false);
			hasNvViewportArray = flag;
		}
		if (flag = HasExtension("GL_NV_viewport_swizzle"))
		{
			flag &= this.llo<gyc>("glViewportSwizzleNV", -1, out ahju, false);
			hasNvViewportSwizzle = flag;
		}
		hasOesCompressedEtc1Rgb8Texture = HasExtension("GL_OES_compressed_ETC1_RGB8_texture");
		hasOesCompressedPalettedTexture = HasExtension("GL_OES_compressed_paletted_texture");
		if (flag = HasExtension("GL_OES_copy_image"))
		{
			// agng is bound under three names: EXT, OES and the unsuffixed one in the IsVersionAtLeast(3, 2)
			// group. The ordering lets the unsuffixed name, loaded last, win when it is present.
			flag &= this.llo<gbn>("glCopyImageSubDataOES", -1, out agng, false);
			hasOesCopyImage = flag;
		}
		hasOesDepth32 = HasExtension("GL_OES_depth32");
		if (flag = HasExtension("GL_OES_draw_buffers_indexed"))
		{
			// These eight names rewrite the fields GL_EXT_draw_buffers_indexed set. This block
			// runs after that one, so the OES bindings remain when both are listed, until the
			// version 3.2 block replaces them.
			flag &= this.llo<fzv>("glBlendEquationiOES", -1, out aglo, false);
			flag &= this.llo<fzx>("glBlendEquationSeparateiOES", -1, out aglq, false);
			flag &= this.llo<fzz>("glBlendFunciOES", -1, out agls, false);
			flag &= this.llo<gab>("glBlendFuncSeparateiOES", -1, out aglu, false);
			flag &= this.llo<gbd>("glColorMaskiOES", -1, out agmw, false);
			flag &= this.llo<gdp>("glDisableiOES", -1, out agpi, false);
			flag &= this.llo<geu>("glEnableiOES", -1, out agqm, false);
			flag &= this.llo<gls>("glIsEnablediOES", -1, out agxk, false);
			hasOesDrawBuffersIndexed = flag;
		}
		if (flag = HasExtension("GL_OES_draw_elements_base_vertex"))
		{
			// Rewrites agpv, agpz and agqe after the EXT block. The version 3.2 block rewrites
			// them again when its gate passes.
			flag &= this.llo<gec>("glDrawElementsBaseVertexOES", -1, out agpv, false);
			flag &= this.llo<geg>("glDrawElementsInstancedBaseVertexOES", -1, out agpz, false);
			flag &= this.llo<gel>("glDrawRangeElementsBaseVertexOES", -1, out agqe, false);
			hasOesDrawElementsBaseVertex = flag;
		}
		if (flag = HasExtension("GL_OES_EGL_image"))
		{
			// agqi and agqk are written only here, so hasOesEglImage fully describes them.
			flag &= this.llo<gep>("glEGLImageTargetRenderbufferStorageOES", -1, out agqi, false);
			flag &= this.llo<ger>("glEGLImageTargetTexture2DOES", -1, out agqk, false);
			hasOesEglImage = flag;
		}
		hasOesEglImageExternal = HasExtension("GL_OES_EGL_image_external");
		if (flag = HasExtension("GL_OES_geometry_shader"))
		{
			// Second of the three names for agrg. The EXT block ran before this one, and the
			// version 3.2 glFramebufferTexture runs after.
			flag &= this.llo<gfo>("glFramebufferTextureOES", -1, out agrg, false);
			hasOesGeometryShader = flag;
		}
		if (flag = HasExtension("GL_OES_mapbuffer"))
		{
			// glMapBufferOES goes into agyn, separate from core glMapBufferRange's agyo. Core
			// glUnmapBuffer (ahim) is the only unmap function looked up in this method.
			flag &= this.llo<gmv>("glMapBufferOES", -1, out agyn, false);
			hasOesMapbuffer = flag;
		}
		if (flag = HasExtension("GL_OES_primitive_bounding_box"))
		{
			// Second of the three names for ahbf, between the EXT block and the version 3.2 name.
			flag &= this.llo<gpn>("glPrimitiveBoundingBoxOES", -1, out ahbf, false);
			hasOesPrimitiveBoundingBox = flag;
		}
		hasOesRequiredInternalformat = HasExtension("GL_OES_required_internalformat");
		if (flag = HasExtension("GL_OES_sample_shading"))
		{
			// agzs is rewritten by glMinSampleShading in the version 3.2 block.
			flag &= this.llo<goa>("glMinSampleShadingOES", -1, out agzs, false);
			hasOesSampleShading = flag;
		}
		hasOesShaderMultisampleInterpolation = HasExtension("GL_OES_shader_multisample_interpolation");
		hasOesStencil1 = HasExtension("GL_OES_stencil1");
		hasOesStencil4 = HasExtension("GL_OES_stencil4");
		if (flag = HasExtension("GL_OES_tessellation_shader"))
		{
			// ahae is written here after the EXT block and before the version 3.2
			// glPatchParameteri.
			flag &= this.llo<gom>("glPatchParameteriOES", -1, out ahae, false);
			hasOesTessellationShader = flag;
		}
		if (flag = HasExtension("GL_OES_texture_3D"))
		{
			// The six OES 3D fields (agna, agnd, agnl, agrj, ahfl, ahgh) are distinct from the
			// core 3D fields (agmz, agnc, agnk, ahfk, ahgg), so this block never replaces a core
			// binding.
			flag &= this.llo<gbh>("glCompressedTexImage3DOES", -1, out agna, false);
			flag &= this.llo<gbk>("glCompressedTexSubImage3DOES", -1, out agnd, false);
			flag &= this.llo<gbs>("glCopyTexSubImage3DOES", -1, out agnl, false);
			flag &= this.llo<gfr>("glFramebufferTexture3DOES", -1, out agrj, false);
			flag &= this.llo<gtt>("glTexImage3DOES", -1, out ahfl, false);
			flag &= this.llo<gup>("glTexSubImage3DOES", -1, out ahgh, false);
			hasOesTexture3d = flag;
		}
		if (flag = HasExtension("GL_OES_texture_border_clamp"))
		{
			// Rewrites the eight fields GL_EXT_texture_border_clamp set. The version 3.2 block may
			// rewrite them again.
			flag &= this.llo<gjs>("glGetSamplerParameterIivOES", -1, out agvk, false);
			flag &= this.llo<gjt>("glGetSamplerParameterIuivOES", -1, out agvl, false);
			flag &= this.llo<gkj>("glGetTexParameterIivOES", -1, out agwb, false);
			flag &= this.llo<gkk>("glGetTexParameterIuivOES", -1, out agwc, false);
			flag &= this.llo<grx>("glSamplerParameterIivOES", -1, out ahdp, false);
			flag &= this.llo<gry>("glSamplerParameterIuivOES", -1, out ahdq, false);
			flag &= this.llo<gtz>("glTexParameterIivOES", -1, out ahfr, false);
			flag &= this.llo<gua>("glTexParameterIuivOES", -1, out ahfs, false);
			hasOesTextureBorderClamp = flag;
		}
		if (flag = HasExtension("GL_OES_texture_buffer"))
		{
			// Rewrites ahfh and ahfi after the EXT block.
			flag &= this.llo<gtp>("glTexBufferOES", -1, out ahfh, false);
			flag &= this.llo<gtq>("glTexBufferRangeOES", -1, out ahfi, false);
			hasOesTextureBuffer = flag;
		}
		hasOesTextureCompressionAstc = HasExtension("GL_OES_texture_compression_astc");
		hasOesTextureCubeMapArray = HasExtension("GL_OES_texture_cube_map_array");
		hasOesTextureHalfFloat = HasExtension("GL_OES_texture_half_float");
		hasOesTextureStencil8 = HasExtension("GL_OES_texture_stencil8");
		if (flag = HasExtension("GL_OES_texture_storage_multisample_2d_array"))
		{
			// ahfy is rewritten by glTexStorage3DMultisample in the version 3.2 block. The 3.1
			// block's glTexStorage2DMultisample uses ahfw instead.
			flag &= this.llo<gug>("glTexStorage3DMultisampleOES", -1, out ahfy, false);
			hasOesTextureStorageMultisample2dArray = flag;
		}
		if (flag = HasExtension("GL_OES_texture_view"))
		{
			// ahgj is written only here.
			flag &= this.llo<gur>("glTextureViewOES", -1, out ahgj, false);
			hasOesTextureView = flag;
		}
		hasOesVertexHalfFloat = HasExtension("GL_OES_vertex_half_float");
		hasOesVertexType1010102 = HasExtension("GL_OES_vertex_type_10_10_10_2");
		if (flag = HasExtension("GL_OES_viewport_array"))
		{
			// The OES array functions use fields distinct from the NV viewport block's, except for
			// the three enable and disable fields.
			flag &= this.llo<gdj>("glDepthRangeArrayfvOES", -1, out agpc, false);
			flag &= this.llo<gdm>("glDepthRangeIndexedfOES", -1, out agpf, false);
			// These three rebind the same OES-named functions as GL_OES_draw_buffers_indexed.
			// Loading them again costs only a lookup and keeps hasOesViewportArray independent of that group.
			flag &= this.llo<gdp>("glDisableiOES", -1, out agpi, false);
			flag &= this.llo<geu>("glEnableiOES", -1, out agqm, false);
			flag &= this.llo<ghc>("glGetFloati_vOES", -1, out agsu, false);
			flag &= this.llo<gls>("glIsEnablediOES", -1, out agxk, false);
			flag &= this.llo<gsc>("glScissorArrayvOES", -1, out ahdu, false);
			flag &= this.llo<gsg>("glScissorIndexedOES", -1, out ahdy, false);
			flag &= this.llo<gsi>("glScissorIndexedvOES", -1, out ahea, false);
			flag &= this.llo<gxw>("glViewportArrayvOES", -1, out ahjo, false);
			flag &= this.llo<gxy>("glViewportIndexedfOES", -1, out ahjq, false);
			flag &= this.llo<gya>("glViewportIndexedfvOES", -1, out ahjs, false);
			hasOesViewportArray = flag;
		}
		// Unlike the extension checks, this gate is the IsVersionAtLeast(3, 1) result rather than an HasExtension name
		// test. hasVersion31 is assigned only when the gate passes.
		if (flag = IsVersionAtLeast(3, 1))
		{
			// hasVersion31 is true only when all 68 lookups in this block return true.
			flag &= this.llo<fyq>("glActiveShaderProgram", -1, out agkj, false);
			flag &= this.llo<fzi>("glBindImageTexture", -1, out aglb, false);
			flag &= this.llo<fzj>("glBindProgramPipeline", -1, out aglc, false);
			flag &= this.llo<fzr>("glBindVertexBuffer", -1, out aglk, false);
			flag &= this.llo<gcg>("glCreateShaderProgramv", -1, out agnz, false);
			flag &= this.llo<gcu>("glDeleteProgramPipelines", -1, out agon, false);
			flag &= this.llo<gds>("glDispatchCompute", -1, out agpl, false);
			flag &= this.llo<gdt>("glDispatchComputeIndirect", -1, out agpm, false);
			flag &= this.llo<gdv>("glDrawArraysIndirect", -1, out agpo, false);
			flag &= this.llo<ged>("glDrawElementsIndirect", -1, out agpw, false);
			flag &= this.llo<gfj>("glFramebufferParameteri", -1, out agrb, false);
			flag &= this.llo<gga>("glGenProgramPipelines", -1, out agrs, false);
			flag &= this.llo<ggr>("glGetBooleani_v", -1, out agsj, false);
			flag &= this.llo<ghi>("glGetFramebufferParameteriv", -1, out agta, false);
			flag &= this.llo<ghv>("glGetMultisamplefv", -1, out agtn, false);
			flag &= this.llo<giz>("glGetProgramInterfaceiv", -1, out agur, false);
			flag &= this.llo<gjb>("glGetProgramPipelineInfoLog", -1, out agut, false);
			flag &= this.llo<gjd>("glGetProgramPipelineiv", -1, out aguv, false);
			flag &= this.llo<gjg>("glGetProgramResourceIndex", -1, out aguy, false);
			flag &= this.llo<gjh>("glGetProgramResourceiv", -1, out aguz, false);
			flag &= this.llo<gji>("glGetProgramResourceLocation", -1, out agva, false);
			flag &= this.llo<gjj>("glGetProgramResourceName", -1, out agvb, false);
			flag &= this.llo<gkg>("glGetTexLevelParameterfv", -1, out agvy, false);
			flag &= this.llo<gkh>("glGetTexLevelParameteriv", -1, out agvz, false);
			flag &= this.llo<gmb>("glIsProgramPipeline", -1, out agxt, false);
			flag &= this.llo<gnx>("glMemoryBarrier", -1, out agzp, false);
			flag &= this.llo<gny>("glMemoryBarrierByRegion", -1, out agzq, false);
			// From here on, the 33 program-uniform lookups rewrite the fields the
			// GL_EXT_separate_shader_objects block bound, so when both are present the unsuffixed
			// bindings remain.
			flag &= this.llo<gpr>("glProgramUniform1f", -1, out ahbj, false);
			flag &= this.llo<gps>("glProgramUniform1fv", -1, out ahbk, false);
			flag &= this.llo<gpt>("glProgramUniform1i", -1, out ahbl, false);
			flag &= this.llo<gpu>("glProgramUniform1iv", -1, out ahbm, false);
			flag &= this.llo<gpv>("glProgramUniform1ui", -1, out ahbn, false);
			flag &= this.llo<gpw>("glProgramUniform1uiv", -1, out ahbo, false);
			flag &= this.llo<gpx>("glProgramUniform2f", -1, out ahbp, false);
			flag &= this.llo<gpy>("glProgramUniform2fv", -1, out ahbq, false);
			flag &= this.llo<gpz>("glProgramUniform2i", -1, out ahbr, false);
			flag &= this.llo<gqa>("glProgramUniform2iv", -1, out ahbs, false);
			flag &= this.llo<gqb>("glProgramUniform2ui", -1, out ahbt, false);
			flag &= this.llo<gqc>("glProgramUniform2uiv", -1, out ahbu, false);
			flag &= this.llo<gqd>("glProgramUniform3f", -1, out ahbv, false);
			flag &= this.llo<gqe>("glProgramUniform3fv", -1, out ahbw, false);
			flag &= this.llo<gqf>("glProgramUniform3i", -1, out ahbx, false);
			flag &= this.llo<gqg>("glProgramUniform3iv", -1, out ahby, false);
			flag &= this.llo<gqh>("glProgramUniform3ui", -1, out ahbz, false);
			flag &= this.llo<gqi>("glProgramUniform3uiv", -1, out ahca, false);
			flag &= this.llo<gqj>("glProgramUniform4f", -1, out ahcb, false);
			flag &= this.llo<gqk>("glProgramUniform4fv", -1, out ahcc, false);
			flag &= this.llo<gql>("glProgramUniform4i", -1, out ahcd, false);
			flag &= this.llo<gqm>("glProgramUniform4iv", -1, out ahce, false);
			flag &= this.llo<gqn>("glProgramUniform4ui", -1, out ahcf, false);
			flag &= this.llo<gqo>("glProgramUniform4uiv", -1, out ahcg, false);
			flag &= this.llo<gqr>("glProgramUniformMatrix2fv", -1, out ahcj, false);
			flag &= this.llo<gqs>("glProgramUniformMatrix2x3fv", -1, out ahck, false);
			flag &= this.llo<gqt>("glProgramUniformMatrix2x4fv", -1, out ahcl, false);
			flag &= this.llo<gqu>("glProgramUniformMatrix3fv", -1, out ahcm, false);
			flag &= this.llo<gqv>("glProgramUniformMatrix3x2fv", -1, out ahcn, false);
			flag &= this.llo<gqw>("glProgramUniformMatrix3x4fv", -1, out ahco, false);
			flag &= this.llo<gqx>("glProgramUniformMatrix4fv", -1, out ahcp, false);
			flag &= this.llo<gqy>("glProgramUniformMatrix4x2fv", -1, out ahcq, false);
			flag &= this.llo<gqz>("glProgramUniformMatrix4x3fv", -1, out ahcr, false);
			flag &= this.llo<grt>("glSampleMaski", -1, out ahdl, false);
			flag &= this.llo<gue>("glTexStorage2DMultisample", -1, out ahfw, false);
			flag &= this.llo<gww>("glUseProgramStages", -1, out ahio, false);
			flag &= this.llo<gwz>("glValidateProgramPipeline", -1, out ahir, false);
			flag &= this.llo<gxj>("glVertexAttribBinding", -1, out ahjb, false);
			flag &= this.llo<gxl>("glVertexAttribFormat", -1, out ahjd, false);
			flag &= this.llo<gxq>("glVertexAttribIFormat", -1, out ahji, false);
			flag &= this.llo<gxt>("glVertexBindingDivisor", -1, out ahjl, false);
			hasVersion31 = flag;
		}
		// This group comes last so its unsuffixed names take precedence over the KHR, EXT, OES and
		// NV aliases bound above. When the gate fails the method returns here, and hasVersion32 keeps
		// whatever value it had before.
		if (!(flag = IsVersionAtLeast(3, 2)))
		{
			return;
		}
		// Each lookup here overwrites a field possibly set by an extension group. A failed lookup
		// can still clear hasVersion32 even though the extension alias loaded earlier.
		flag &= this.llo<fzs>("glBlendBarrier", -1, out agll, false);
		flag &= this.llo<fzv>("glBlendEquationi", -1, out aglo, false);
		flag &= this.llo<fzx>("glBlendEquationSeparatei", -1, out aglq, false);
		flag &= this.llo<fzz>("glBlendFunci", -1, out agls, false);
		flag &= this.llo<gab>("glBlendFuncSeparatei", -1, out aglu, false);
		flag &= this.llo<gbd>("glColorMaski", -1, out agmw, false);
		// Third name for agng, after the EXT and OES copy-image blocks.
		flag &= this.llo<gbn>("glCopyImageSubData", -1, out agng, false);
		// The debug callback, control, insert and log lookups, and the label and group ones
		// further down, rewrite the GL_KHR_debug fields. When this block's gate passes, agsp below
		// is what InvokeWithBuffers calls.
		flag &= this.llo<gcj>("glDebugMessageCallback", -1, out agoc, false);
		flag &= this.llo<gck>("glDebugMessageControl", -1, out agod, false);
		flag &= this.llo<gcl>("glDebugMessageInsert", -1, out agoe, false);
		// glDisablei, together with glEnablei and glIsEnabledi below, is the last writer of agpi,
		// agqm and agxk across the five blocks that share them.
		flag &= this.llo<gdp>("glDisablei", -1, out agpi, false);
		flag &= this.llo<gec>("glDrawElementsBaseVertex", -1, out agpv, false);
		flag &= this.llo<geg>("glDrawElementsInstancedBaseVertex", -1, out agpz, false);
		flag &= this.llo<gel>("glDrawRangeElementsBaseVertex", -1, out agqe, false);
		flag &= this.llo<geu>("glEnablei", -1, out agqm, false);
		flag &= this.llo<gfo>("glFramebufferTexture", -1, out agrg, false);
		flag &= this.llo<ggx>("glGetDebugMessageLog", -1, out agsp, false);
		// The robustness names here, including glGetnUniformuiv, rewrite the fields of both
		// robustness extension blocks.
		flag &= this.llo<ghk>("glGetGraphicsResetStatus", -1, out agtc, false);
		flag &= this.llo<ghx>("glGetnUniformfv", -1, out agtp, false);
		flag &= this.llo<ghy>("glGetnUniformiv", -1, out agtq, false);
		flag &= this.llo<ghz>("glGetnUniformuiv", -1, out agtr, false);
		flag &= this.llo<gia>("glGetObjectLabel", -1, out agts, false);
		flag &= this.llo<gic>("glGetObjectPtrLabel", -1, out agtu, false);
		flag &= this.llo<giw>("glGetPointerv", -1, out aguo, false);
		// These four and the four sampler and texture setters below are the last writers of the
		// border-clamp fields.
		flag &= this.llo<gjs>("glGetSamplerParameterIiv", -1, out agvk, false);
		flag &= this.llo<gjt>("glGetSamplerParameterIuiv", -1, out agvl, false);
		flag &= this.llo<gkj>("glGetTexParameterIiv", -1, out agwb, false);
		flag &= this.llo<gkk>("glGetTexParameterIuiv", -1, out agwc, false);
		flag &= this.llo<gls>("glIsEnabledi", -1, out agxk, false);
		flag &= this.llo<goa>("glMinSampleShading", -1, out agzs, false);
		flag &= this.llo<gok>("glObjectLabel", -1, out ahac, false);
		flag &= this.llo<gol>("glObjectPtrLabel", -1, out ahad, false);
		// Last of the three names written into ahae.
		flag &= this.llo<gom>("glPatchParameteri", -1, out ahae, false);
		flag &= this.llo<gpl>("glPopDebugGroup", -1, out ahbd, false);
		flag &= this.llo<gpn>("glPrimitiveBoundingBox", -1, out ahbf, false);
		flag &= this.llo<gra>("glPushDebugGroup", -1, out ahcs, false);
		flag &= this.llo<grh>("glReadnPixels", -1, out ahcz, false);
		flag &= this.llo<grx>("glSamplerParameterIiv", -1, out ahdp, false);
		flag &= this.llo<gry>("glSamplerParameterIuiv", -1, out ahdq, false);
		flag &= this.llo<gtp>("glTexBuffer", -1, out ahfh, false);
		flag &= this.llo<gtq>("glTexBufferRange", -1, out ahfi, false);
		flag &= this.llo<gtz>("glTexParameterIiv", -1, out ahfr, false);
		flag &= this.llo<gua>("glTexParameterIuiv", -1, out ahfs, false);
		flag &= this.llo<gug>("glTexStorage3DMultisample", -1, out ahfy, false);
		// hasVersion32 is what ReadIntState checks together with hasKhrDebug.
		hasVersion32 = flag;
	}

	/// <summary>
	/// Adds a single library name to the collection passed in. No other name or path is added here.
	/// </summary>
	protected override void AddSearchPaths(IMatchTest<string> names)
	{
		names.Add("Opengl32.dll");
	}

	/// <summary>
	/// Re-queries the extension count on every call, so walking indexes 0, 1, 2 and on costs one
	/// count query per call. With a count of 3, indexes 0 to 2 return strings from GetStringi, and
	/// index 3 returns null, which a caller can use to stop.
	/// </summary>
	protected override string? GetExtensionName(int index)
	{
		int[] count;
		GetIntegerv(33309, count = NewResultArray(1));
		if (index >= count[0])
		{
			return null;
		}
		return GetStringi(7939, index);
	}

	/// <summary>
	/// Adds up to four driver-reported memory values and returns the total in units of 1024,
	/// rounded up. Each value is added only when the QuerySucceeded() call right after its query returns
	/// true, so a query that fails contributes nothing. If all four are skipped the result is 0.
	/// </summary>
	protected override int GetVideoMemory()
	{
		// BeginQueries is called with a label string before the queries.
		BeginQueries("GLES.VideoMemory");
		int[] values;
		// total starts at 0 and is only ever changed through MathUtil.Max.
		int total = 0;
		// Each QuerySucceeded call sits directly after the GetIntegerv it guards, and its result
		// decides whether that query's values[0] is used. A false result leaves total as it was.
		GetIntegerv(36936, values = NewResultArray(1));
		if (QuerySucceeded())
		{
			// The running total is replaced by MathUtil.Max of itself and the new reading. The
			// same guarded update repeats for the other three queries.
			total = MathUtil.Max(total, values[0]);
		}
		GetIntegerv(34811, values = NewResultArray(1));
		if (QuerySucceeded())
		{
			total = MathUtil.Max(total, values[0]);
		}
		GetIntegerv(34812, values = NewResultArray(1));
		if (QuerySucceeded())
		{
			total = MathUtil.Max(total, values[0]);
		}
		GetIntegerv(34813, values = NewResultArray(1));
		if (QuerySucceeded())
		{
			total = MathUtil.Max(total, values[0]);
		}
		// Shift binds more loosely than addition, so this is (total + 1023) >> 10, a divide by
		// 1024 that rounds up for non-negative totals. For example, 0 gives 0, 1 gives 1, 1024
		// gives 1, 1025 gives 2 and 3000 gives 3.
		return total + 1023 >> 10;
	}

	/// <summary>
	/// Returns the driver's string for name 7938 through GetString, so the result is null when agvv
	/// hands back a zero pointer.
	/// </summary>
	protected override string GetVersionString()
	{
		return GetString(7938);
	}

	/// <summary>
	/// Type initialization runs this once, before any instance exists, so api is set before any
	/// instance's GetDebugLog can run.
	/// </summary>
	static OpenGlesApi()
	{
		api = LogFactory.GetChannel("Tinman.Engine.API.GLES");
	}
}
