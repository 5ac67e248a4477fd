/*
 * Resolves a desktop OpenGL driver's entry points into delegate fields and answers the base
 * class's driver queries through them. LoadEntryPoints first resolves a fixed core list. Then, for
 * each extension that HasExtension reports and each context version from 4.2 to 4.6 that
 * IsVersionAtLeast accepts, it resolves more entry points and records a has-flag. GetIntegerValue,
 * GetStringValue and GetIndexedString call the delegates loaded from glGetIntegerv, glGetString
 * and glGetStringi, and the extension, version, video memory and debug-length overrides are built
 * on them. Those overrides and FetchDebugMessages use fields and flags that LoadEntryPoints
 * assigns, so they depend on it having run first.
 */
using System;
using System.Runtime.InteropServices;

[ApiId("E2CD1026-57E8-4466-B753-56064C99A61F")]
internal sealed partial class GlApiBinding : ShaderMessagePump
{
	/// <summary>
	/// Runs once, before the first instance is created or a static member is used, so the static
	/// api channel is set before any instance's GetDebugLog can return it. Because the field is
	/// static, every instance logs through the same channel object rather than one of its own.
	/// </summary>
	static GlApiBinding()
	{
		api = LogFactory.GetChannel("Solvedex.Engine.API.GL");
	}

	/// <summary>
	/// Passes all eight arguments unchanged to aesz and returns its int result as is.
	/// LoadEntryPoints fills aesz from glGetDebugMessageLogARB in the ARB debug output block, from
	/// glGetDebugMessageLog in the KHR debug block, and again from glGetDebugMessageLog in the
	/// version 4.3 block, in that order. Nothing here checks that any of those loads ran. The
	/// driver writes up to count entries into each non-null array and the message text into
	/// messageLog. Each array therefore needs at least count elements, and messageLog needs
	/// bufferSize bytes.
	/// </summary>
	public int InvokeBufferCall(int count, int bufferSize, [ArrayParam] int[] sources, [ArrayParam] int[] types, [ArrayParam] int[] ids, [ArrayParam] int[] severities, [ArrayParam] int[] lengths, IntPtr messageLog)
	{
		return this.aesz(count, bufferSize, sources, types, ids, severities, lengths, messageLog);
	}

	/// <summary>
	/// Calls the delegate in aetc, which the core list loads from glGetError. GetLastError forwards
	/// here unchanged, so this is the path by which the class reads the driver error code.
	/// </summary>
	public int GetErrorCode()
	{
		return this.aetc();
	}

	/// <summary>
	/// Calls aetu, loaded from glGetIntegerv in the core list. The driver writes the value for name
	/// into values, so values must be large enough for however many integers that name returns.
	/// Every caller in this class passes a one-element array from NewResultArray(1) and reads
	/// values[0] afterwards. Nothing is returned. Only GetVideoMemory checks QuerySucceeded after
	/// the call to learn whether the driver accepted the name.
	/// </summary>
	public void GetIntegerValue(int name, [ArrayParam] int[] values)
	{
		this.aetu(name, values);
	}

	/// <summary>
	/// Calls aeyf, loaded from glGetString, and copies the returned native string into a managed
	/// string with ANSI decoding. Marshal.PtrToStringAnsi turns a zero pointer into null, so
	/// callers such as GetVersionString can receive null. The native memory belongs to the driver
	/// and is not released here.
	/// </summary>
	public string GetStringValue(int name)
	{
		return Marshal.PtrToStringAnsi(this.aeyf(name));
	}

	/// <summary>
	/// Same pattern with aeyg, loaded from glGetStringi, which takes an index as well as the name.
	/// GetExtensionName tests the index against a driver-reported count before calling, but this
	/// method does no range check of its own. A zero pointer again becomes null through
	/// Marshal.PtrToStringAnsi.
	/// </summary>
	public string GetIndexedString(int name, int index)
	{
		return Marshal.PtrToStringAnsi(this.aeyg(name, index));
	}

	/// <summary>
	/// Maps the base-class request onto InvokeBufferCall. The count is lengths.Length, the text
	/// buffer size is buffer.Capacity, and the text lands at buffer.Address. ids is passed as null,
	/// so message ids are not collected. The argument order differs from this method's own: sources
	/// and types go first, then ids, severities and lengths. Because count comes from lengths
	/// alone, sources, types and severities must each hold at least lengths.Length entries. For
	/// example, lengths of 16 and a 4096-byte buffer ask for at most 16 messages whose texts fit in
	/// 4096 bytes.
	/// </summary>
	protected override int FetchDebugMessages(ByteBuffer buffer, int[] lengths, int[] severities, int[] sources, int[] types)
	{
		return this.InvokeBufferCall(lengths.Length, buffer.Capacity, sources, types, null, severities, lengths, buffer.Address);
	}

	/// <summary>
	/// Returns 0 unless at least one of three flags is true: the version 4.3 flag, the ARB debug
	/// output flag or the KHR debug flag. LoadEntryPoints assigns each of these only inside its own
	/// block, so the answer is meaningful only after it has run. When a flag is set, the method
	/// reads one integer through GetIntegerValue with a fixed query constant and returns it
	/// unchanged. It does not check QuerySucceeded, so the value is whatever ends up in array[0].
	/// </summary>
	protected override int GetMaxDebugMessageLength()
	{
		if (!this.hasVersion43 && !this.hasArbDebugOutput && !this.hasKhrDebug)
		{
			return 0;
		}
		int[] array;
		// The assignment inside the argument list both passes the new one-element array to the
		// driver and keeps a reference to it in array, so the next line reads the very object the
		// driver wrote into.
		this.GetIntegerValue(37187, array = this.NewResultArray(1));
		return array[0];
	}

	/// <summary>
	/// Returns the static channel set in the static constructor. No per-instance state is involved,
	/// so all instances report debug output through one channel.
	/// </summary>
	protected override LogChannel GetDebugLog()
	{
		return GlApiBinding.api;
	}

	/// <summary>
	/// Forwards to GetErrorCode. The driver error state is therefore read through the glGetError
	/// delegate that the core list loads into aetc.
	/// </summary>
	protected override int GetLastError()
	{
		return this.GetErrorCode();
	}

	/// <summary>
	/// Resolves entry points in three phases, and their order matters. First the core list passes
	/// true as the last argument to llo and ignores its bool result. Next, each extension block
	/// runs only when HasExtension reports its name. It starts supported at true, ANDs in each
	/// load's result with &amp;=, and stores the outcome in a has-flag. Last, the IsVersionAtLeast
	/// blocks for 4.2 through 4.6 repeat that pattern. Many fields are loaded more than once, under
	/// core, extension and version names, and because out always assigns, the last load to run
	/// decides the field's final value.
	/// </summary>
	protected override void LoadEntryPoints()
	{
		// Every core line passes true as the last argument, while every load in the blocks below
		// passes false. No flag records whether these core loads succeeded. Each line ties
		// together three things: a nested delegate type, which fixes the native signature; the
		// exported name string; and the field the rest of the class calls through. All three must
		// stay in step when a line is edited. The second argument is -1 on every call in this
		// method.
		this.llo<GlApiBinding.eeb>("glActiveShaderProgram", -1, out this.aegz, true);
		this.llo<GlApiBinding.eec>("glActiveTexture", -1, out this.aeha, true);
		this.llo<GlApiBinding.eee>("glAttachShader", -1, out this.aehc, true);
		this.llo<GlApiBinding.eef>("glBeginConditionalRender", -1, out this.aehd, true);
		this.llo<GlApiBinding.eei>("glBeginQuery", -1, out this.aehg, true);
		this.llo<GlApiBinding.eej>("glBeginQueryIndexed", -1, out this.aehh, true);
		this.llo<GlApiBinding.eek>("glBeginTransformFeedback", -1, out this.aehi, true);
		this.llo<GlApiBinding.eel>("glBindAttribLocation", -1, out this.aehj, true);
		// Buffer binding entry points fill aehk, aehl and aehm here. The multi-bind block and the
		// version 4.4 block load the plural forms into separate fields (aehn, aeho), so these
		// three fields are written only by the core list.
		this.llo<GlApiBinding.eem>("glBindBuffer", -1, out this.aehk, true);
		this.llo<GlApiBinding.een>("glBindBufferBase", -1, out this.aehl, true);
		this.llo<GlApiBinding.eeo>("glBindBufferRange", -1, out this.aehm, true);
		this.llo<GlApiBinding.eer>("glBindFragDataLocation", -1, out this.aehp, true);
		this.llo<GlApiBinding.ees>("glBindFragDataLocationIndexed", -1, out this.aehq, true);
		this.llo<GlApiBinding.eet>("glBindFramebuffer", -1, out this.aehr, true);
		this.llo<GlApiBinding.eex>("glBindProgramPipeline", -1, out this.aehv, true);
		this.llo<GlApiBinding.eey>("glBindRenderbuffer", -1, out this.aehw, true);
		this.llo<GlApiBinding.eez>("glBindSampler", -1, out this.aehx, true);
		// glBindTexture fills aeia. The direct-state texture-unit binding loaded later goes into
		// aeic and the multi-bind form into aeib, so code choosing between these paths has to pick
		// the field that matches the flag it checked.
		this.llo<GlApiBinding.efc>("glBindTexture", -1, out this.aeia, true);
		this.llo<GlApiBinding.eff>("glBindTransformFeedback", -1, out this.aeid, true);
		this.llo<GlApiBinding.efg>("glBindVertexArray", -1, out this.aeie, true);
		this.llo<GlApiBinding.efl>("glBlendColor", -1, out this.aeij, true);
		this.llo<GlApiBinding.efm>("glBlendEquation", -1, out this.aeik, true);
		this.llo<GlApiBinding.efn>("glBlendEquationi", -1, out this.aeil, true);
		this.llo<GlApiBinding.efo>("glBlendEquationSeparate", -1, out this.aeim, true);
		this.llo<GlApiBinding.efp>("glBlendEquationSeparatei", -1, out this.aein, true);
		this.llo<GlApiBinding.efq>("glBlendFunc", -1, out this.aeio, true);
		this.llo<GlApiBinding.efr>("glBlendFunci", -1, out this.aeip, true);
		this.llo<GlApiBinding.efs>("glBlendFuncSeparate", -1, out this.aeiq, true);
		this.llo<GlApiBinding.eft>("glBlendFuncSeparatei", -1, out this.aeir, true);
		this.llo<GlApiBinding.efv>("glBlitFramebuffer", -1, out this.aeit, true);
		// glBufferData and glBufferSubData land in aeix and aejb, and nothing else in this method
		// writes those two fields. The named-buffer variants in the direct-state blocks use their
		// own fields (affr, affx and others).
		this.llo<GlApiBinding.efz>("glBufferData", -1, out this.aeix, true);
		this.llo<GlApiBinding.egd>("glBufferSubData", -1, out this.aejb, true);
		this.llo<GlApiBinding.egf>("glCheckFramebufferStatus", -1, out this.aejd, true);
		this.llo<GlApiBinding.egi>("glClampColor", -1, out this.aejg, true);
		this.llo<GlApiBinding.egj>("glClear", -1, out this.aejh, true);
		this.llo<GlApiBinding.egl>("glClearBufferfi", -1, out this.aejj, true);
		this.llo<GlApiBinding.egm>("glClearBufferfv", -1, out this.aejk, true);
		this.llo<GlApiBinding.egn>("glClearBufferiv", -1, out this.aejl, true);
		this.llo<GlApiBinding.egp>("glClearBufferuiv", -1, out this.aejn, true);
		this.llo<GlApiBinding.egq>("glClearColor", -1, out this.aejo, true);
		this.llo<GlApiBinding.egr>("glClearDepth", -1, out this.aejp, true);
		this.llo<GlApiBinding.egt>("glClearDepthf", -1, out this.aejr, true);
		this.llo<GlApiBinding.ehc>("glClearStencil", -1, out this.aeka, true);
		this.llo<GlApiBinding.ehg>("glClientWaitSync", -1, out this.aeke, true);
		this.llo<GlApiBinding.ehj>("glColorMask", -1, out this.aekh, true);
		this.llo<GlApiBinding.ehk>("glColorMaski", -1, out this.aeki, true);
		// Shader creation, compilation, attachment and program linking are spread across the core
		// list alphabetically. A call sequence using them has to reach aemv, aekl, aehc, aemq and
		// afcg, all loaded here with true as the last argument.
		this.llo<GlApiBinding.ehn>("glCompileShader", -1, out this.aekl, true);
		this.llo<GlApiBinding.ehv>("glCompressedTexImage1D", -1, out this.aekt, true);
		this.llo<GlApiBinding.ehw>("glCompressedTexImage2D", -1, out this.aeku, true);
		this.llo<GlApiBinding.ehx>("glCompressedTexImage3D", -1, out this.aekv, true);
		this.llo<GlApiBinding.ehy>("glCompressedTexSubImage1D", -1, out this.aekw, true);
		this.llo<GlApiBinding.ehz>("glCompressedTexSubImage2D", -1, out this.aekx, true);
		this.llo<GlApiBinding.eia>("glCompressedTexSubImage3D", -1, out this.aeky, true);
		this.llo<GlApiBinding.eim>("glCopyBufferSubData", -1, out this.aelk, true);
		this.llo<GlApiBinding.eiv>("glCopyTexImage1D", -1, out this.aelt, true);
		this.llo<GlApiBinding.eiw>("glCopyTexImage2D", -1, out this.aelu, true);
		this.llo<GlApiBinding.eix>("glCopyTexSubImage1D", -1, out this.aelv, true);
		this.llo<GlApiBinding.eiy>("glCopyTexSubImage2D", -1, out this.aelw, true);
		this.llo<GlApiBinding.eiz>("glCopyTexSubImage3D", -1, out this.aelx, true);
		this.llo<GlApiBinding.ejs>("glCreateProgram", -1, out this.aemq, true);
		this.llo<GlApiBinding.ejx>("glCreateShader", -1, out this.aemv, true);
		this.llo<GlApiBinding.ejz>("glCreateShaderProgramv", -1, out this.aemx, true);
		// Rasterizer state setters such as face culling, depth function and depth mask fill single
		// fields each. None of these fields is loaded again by any extension or version block.
		this.llo<GlApiBinding.ekf>("glCullFace", -1, out this.aend, true);
		this.llo<GlApiBinding.ekj>("glDeleteBuffers", -1, out this.aenh, true);
		this.llo<GlApiBinding.ekl>("glDeleteFramebuffers", -1, out this.aenj, true);
		this.llo<GlApiBinding.ekq>("glDeleteProgram", -1, out this.aeno, true);
		this.llo<GlApiBinding.ekr>("glDeleteProgramPipelines", -1, out this.aenp, true);
		this.llo<GlApiBinding.eks>("glDeleteQueries", -1, out this.aenq, true);
		this.llo<GlApiBinding.ekt>("glDeleteRenderbuffers", -1, out this.aenr, true);
		this.llo<GlApiBinding.eku>("glDeleteSamplers", -1, out this.aens, true);
		this.llo<GlApiBinding.ekv>("glDeleteShader", -1, out this.aent, true);
		this.llo<GlApiBinding.ekx>("glDeleteSync", -1, out this.aenv, true);
		this.llo<GlApiBinding.eky>("glDeleteTextures", -1, out this.aenw, true);
		this.llo<GlApiBinding.ekz>("glDeleteTransformFeedbacks", -1, out this.aenx, true);
		this.llo<GlApiBinding.ela>("glDeleteVertexArrays", -1, out this.aeny, true);
		this.llo<GlApiBinding.elc>("glDepthFunc", -1, out this.aeoa, true);
		this.llo<GlApiBinding.eld>("glDepthMask", -1, out this.aeob, true);
		this.llo<GlApiBinding.ele>("glDepthRange", -1, out this.aeoc, true);
		// aeoe and aeoh here, aeta and aete for the indexed double and float getters, afoa, afod
		// and afoe for scissors, and agav, agaw and agax for viewports are all loaded again under
		// the same names in the viewport array block. That block runs later and passes false as
		// the last argument. When that extension is reported, those later loads leave the final
		// value in these ten fields.
		this.llo<GlApiBinding.elg>("glDepthRangeArrayv", -1, out this.aeoe, true);
		this.llo<GlApiBinding.eli>("glDepthRangef", -1, out this.aeog, true);
		this.llo<GlApiBinding.elj>("glDepthRangeIndexed", -1, out this.aeoh, true);
		this.llo<GlApiBinding.ell>("glDetachShader", -1, out this.aeoj, true);
		this.llo<GlApiBinding.elm>("glDisable", -1, out this.aeok, true);
		// aeon, loaded here from glDisablei, is loaded again from glDisableIndexedEXT in the EXT
		// direct state access block with the same delegate type elp. The glEnablei field aeqb is
		// likewise reloaded there from glEnableIndexedEXT with type end.
		this.llo<GlApiBinding.elp>("glDisablei", -1, out this.aeon, true);
		this.llo<GlApiBinding.elt>("glDisableVertexAttribArray", -1, out this.aeor, true);
		this.llo<GlApiBinding.elx>("glDrawArrays", -1, out this.aeov, true);
		this.llo<GlApiBinding.ely>("glDrawArraysIndirect", -1, out this.aeow, true);
		this.llo<GlApiBinding.elz>("glDrawArraysInstanced", -1, out this.aeox, true);
		this.llo<GlApiBinding.emb>("glDrawBuffer", -1, out this.aeoz, true);
		this.llo<GlApiBinding.emc>("glDrawBuffers", -1, out this.aepa, true);
		this.llo<GlApiBinding.emh>("glDrawElements", -1, out this.aepf, true);
		this.llo<GlApiBinding.emi>("glDrawElementsBaseVertex", -1, out this.aepg, true);
		this.llo<GlApiBinding.emj>("glDrawElementsIndirect", -1, out this.aeph, true);
		this.llo<GlApiBinding.emk>("glDrawElementsInstanced", -1, out this.aepi, true);
		this.llo<GlApiBinding.emm>("glDrawElementsInstancedBaseVertex", -1, out this.aepk, true);
		this.llo<GlApiBinding.emq>("glDrawRangeElements", -1, out this.aepo, true);
		this.llo<GlApiBinding.emr>("glDrawRangeElementsBaseVertex", -1, out this.aepp, true);
		this.llo<GlApiBinding.ems>("glDrawTransformFeedback", -1, out this.aepq, true);
		this.llo<GlApiBinding.emu>("glDrawTransformFeedbackStream", -1, out this.aeps, true);
		// glEnable and glDisable take no index and fill aepy and aeok. Only their indexed forms
		// have second names loaded later in this method.
		this.llo<GlApiBinding.ena>("glEnable", -1, out this.aepy, true);
		this.llo<GlApiBinding.end>("glEnablei", -1, out this.aeqb, true);
		this.llo<GlApiBinding.enh>("glEnableVertexAttribArray", -1, out this.aeqf, true);
		this.llo<GlApiBinding.eni>("glEndConditionalRender", -1, out this.aeqg, true);
		this.llo<GlApiBinding.enl>("glEndQuery", -1, out this.aeqj, true);
		this.llo<GlApiBinding.enm>("glEndQueryIndexed", -1, out this.aeqk, true);
		this.llo<GlApiBinding.enn>("glEndTransformFeedback", -1, out this.aeql, true);
		// The sync object entry points (fence creation, client wait, wait, delete and the is-sync
		// test) are all core here, and no extension or version block reloads them.
		this.llo<GlApiBinding.enp>("glFenceSync", -1, out this.aeqn, true);
		this.llo<GlApiBinding.enq>("glFinish", -1, out this.aeqo, true);
		this.llo<GlApiBinding.enr>("glFlush", -1, out this.aeqp, true);
		this.llo<GlApiBinding.ens>("glFlushMappedBufferRange", -1, out this.aeqq, true);
		this.llo<GlApiBinding.eoc>("glFramebufferRenderbuffer", -1, out this.aera, true);
		// aerd, loaded here from glFramebufferTexture, is loaded again from
		// glFramebufferTextureARB in the geometry shader4 block with the same delegate type eof.
		// aeri, on the glFramebufferTextureLayer line, is reloaded there from
		// glFramebufferTextureLayerARB.
		this.llo<GlApiBinding.eof>("glFramebufferTexture", -1, out this.aerd, true);
		this.llo<GlApiBinding.eog>("glFramebufferTexture1D", -1, out this.aere, true);
		this.llo<GlApiBinding.eoh>("glFramebufferTexture2D", -1, out this.aerf, true);
		this.llo<GlApiBinding.eoi>("glFramebufferTexture3D", -1, out this.aerg, true);
		this.llo<GlApiBinding.eok>("glFramebufferTextureLayer", -1, out this.aeri, true);
		this.llo<GlApiBinding.eol>("glFrontFace", -1, out this.aerj, true);
		// The glGen* entry points fill fields such as aerk and aerp. The direct-state blocks load
		// the glCreate* forms into separate fields (aemm, aemo and so on), so switching from one
		// style to the other means switching fields, not just names.
		this.llo<GlApiBinding.eom>("glGenBuffers", -1, out this.aerk, true);
		this.llo<GlApiBinding.eon>("glGenerateMipmap", -1, out this.aerl, true);
		this.llo<GlApiBinding.eor>("glGenFramebuffers", -1, out this.aerp, true);
		this.llo<GlApiBinding.eou>("glGenProgramPipelines", -1, out this.aers, true);
		this.llo<GlApiBinding.eov>("glGenQueries", -1, out this.aert, true);
		this.llo<GlApiBinding.eow>("glGenRenderbuffers", -1, out this.aeru, true);
		this.llo<GlApiBinding.eox>("glGenSamplers", -1, out this.aerv, true);
		this.llo<GlApiBinding.eoy>("glGenTextures", -1, out this.aerw, true);
		this.llo<GlApiBinding.eoz>("glGenTransformFeedbacks", -1, out this.aerx, true);
		this.llo<GlApiBinding.epa>("glGenVertexArrays", -1, out this.aery, true);
		// Program introspection getters, from active attributes through uniform blocks and
		// subroutines, fill one field each and are written only by the core list.
		this.llo<GlApiBinding.epc>("glGetActiveAttrib", -1, out this.aesa, true);
		this.llo<GlApiBinding.epd>("glGetActiveSubroutineName", -1, out this.aesb, true);
		this.llo<GlApiBinding.epe>("glGetActiveSubroutineUniformiv", -1, out this.aesc, true);
		this.llo<GlApiBinding.epf>("glGetActiveSubroutineUniformName", -1, out this.aesd, true);
		this.llo<GlApiBinding.epg>("glGetActiveUniform", -1, out this.aese, true);
		this.llo<GlApiBinding.eph>("glGetActiveUniformBlockiv", -1, out this.aesf, true);
		this.llo<GlApiBinding.epi>("glGetActiveUniformBlockName", -1, out this.aesg, true);
		this.llo<GlApiBinding.epj>("glGetActiveUniformName", -1, out this.aesh, true);
		this.llo<GlApiBinding.epk>("glGetActiveUniformsiv", -1, out this.aesi, true);
		this.llo<GlApiBinding.epl>("glGetAttachedShaders", -1, out this.aesj, true);
		this.llo<GlApiBinding.epm>("glGetAttribLocation", -1, out this.aesk, true);
		// aesl (glGetBooleani_v) and, further down, aetr (glGetIntegeri_v) and afbi (glIsEnabledi)
		// are each loaded a second time by the EXT direct state access block. Those reloads use
		// the indexed EXT names and reuse these delegate types.
		this.llo<GlApiBinding.epn>("glGetBooleani_v", -1, out this.aesl, true);
		this.llo<GlApiBinding.epo>("glGetBooleanv", -1, out this.aesm, true);
		this.llo<GlApiBinding.epp>("glGetBufferParameteri64v", -1, out this.aesn, true);
		this.llo<GlApiBinding.epq>("glGetBufferParameteriv", -1, out this.aeso, true);
		this.llo<GlApiBinding.eps>("glGetBufferPointerv", -1, out this.aesq, true);
		this.llo<GlApiBinding.ept>("glGetBufferSubData", -1, out this.aesr, true);
		this.llo<GlApiBinding.epw>("glGetCompressedTexImage", -1, out this.aesu, true);
		// The glGetDoublei_v and glGetFloati_v fields aeta and aete are targets again in the
		// viewport array block.
		this.llo<GlApiBinding.eqc>("glGetDoublei_v", -1, out this.aeta, true);
		this.llo<GlApiBinding.eqd>("glGetDoublev", -1, out this.aetb, true);
		// aetc is the field GetErrorCode calls, so GetLastError works only once this line has run.
		this.llo<GlApiBinding.eqe>("glGetError", -1, out this.aetc, true);
		this.llo<GlApiBinding.eqg>("glGetFloati_v", -1, out this.aete, true);
		this.llo<GlApiBinding.eqh>("glGetFloatv", -1, out this.aetf, true);
		this.llo<GlApiBinding.eqi>("glGetFragDataIndex", -1, out this.aetg, true);
		this.llo<GlApiBinding.eqj>("glGetFragDataLocation", -1, out this.aeth, true);
		this.llo<GlApiBinding.eqk>("glGetFramebufferAttachmentParameteriv", -1, out this.aeti, true);
		this.llo<GlApiBinding.eqr>("glGetInteger64i_v", -1, out this.aetp, true);
		this.llo<GlApiBinding.eqs>("glGetInteger64v", -1, out this.aetq, true);
		this.llo<GlApiBinding.eqt>("glGetIntegeri_v", -1, out this.aetr, true);
		// aetu is the field GetIntegerValue calls. GetMaxDebugMessageLength, GetExtensionName and
		// GetVideoMemory all read integers through it, GetVideoMemory four times per call.
		this.llo<GlApiBinding.eqw>("glGetIntegerv", -1, out this.aetu, true);
		this.llo<GlApiBinding.erb>("glGetMultisamplefv", -1, out this.aetz, true);
		// Program binary retrieval and the info-log and parameter getters fill fields used only
		// through these core names. glGetProgramBinary pairs with glProgramBinary loaded further
		// down into afiw.
		this.llo<GlApiBinding.ety>("glGetProgramBinary", -1, out this.aeww, true);
		this.llo<GlApiBinding.etz>("glGetProgramInfoLog", -1, out this.aewx, true);
		this.llo<GlApiBinding.eub>("glGetProgramiv", -1, out this.aewz, true);
		this.llo<GlApiBinding.euc>("glGetProgramPipelineInfoLog", -1, out this.aexa, true);
		this.llo<GlApiBinding.eud>("glGetProgramPipelineiv", -1, out this.aexb, true);
		this.llo<GlApiBinding.euk>("glGetProgramStageiv", -1, out this.aexi, true);
		// The query object getters cover 32-bit and 64-bit, signed and unsigned results. The
		// query-buffer variants that the direct-state and version 4.5 blocks add live in separate
		// fields (aexj through aexm).
		this.llo<GlApiBinding.eup>("glGetQueryIndexediv", -1, out this.aexn, true);
		this.llo<GlApiBinding.euq>("glGetQueryiv", -1, out this.aexo, true);
		this.llo<GlApiBinding.eur>("glGetQueryObjecti64v", -1, out this.aexp, true);
		this.llo<GlApiBinding.eus>("glGetQueryObjectiv", -1, out this.aexq, true);
		this.llo<GlApiBinding.eut>("glGetQueryObjectui64v", -1, out this.aexr, true);
		this.llo<GlApiBinding.euu>("glGetQueryObjectuiv", -1, out this.aexs, true);
		this.llo<GlApiBinding.euv>("glGetRenderbufferParameteriv", -1, out this.aext, true);
		this.llo<GlApiBinding.euw>("glGetSamplerParameterfv", -1, out this.aexu, true);
		this.llo<GlApiBinding.eux>("glGetSamplerParameterIiv", -1, out this.aexv, true);
		this.llo<GlApiBinding.euy>("glGetSamplerParameterIuiv", -1, out this.aexw, true);
		this.llo<GlApiBinding.euz>("glGetSamplerParameteriv", -1, out this.aexx, true);
		this.llo<GlApiBinding.eva>("glGetShaderInfoLog", -1, out this.aexy, true);
		this.llo<GlApiBinding.evb>("glGetShaderiv", -1, out this.aexz, true);
		this.llo<GlApiBinding.evc>("glGetShaderPrecisionFormat", -1, out this.aeya, true);
		this.llo<GlApiBinding.evd>("glGetShaderSource", -1, out this.aeyb, true);
		// aeyf and aeyg are the fields GetStringValue and GetIndexedString call. GetVersionString
		// depends on the first and GetExtensionName on the second.
		this.llo<GlApiBinding.evh>("glGetString", -1, out this.aeyf, true);
		this.llo<GlApiBinding.evi>("glGetStringi", -1, out this.aeyg, true);
		this.llo<GlApiBinding.evj>("glGetSubroutineIndex", -1, out this.aeyh, true);
		this.llo<GlApiBinding.evk>("glGetSubroutineUniformLocation", -1, out this.aeyi, true);
		this.llo<GlApiBinding.evl>("glGetSynciv", -1, out this.aeyj, true);
		this.llo<GlApiBinding.evm>("glGetTexImage", -1, out this.aeyk, true);
		this.llo<GlApiBinding.evn>("glGetTexLevelParameterfv", -1, out this.aeyl, true);
		this.llo<GlApiBinding.evo>("glGetTexLevelParameteriv", -1, out this.aeym, true);
		this.llo<GlApiBinding.evp>("glGetTexParameterfv", -1, out this.aeyn, true);
		this.llo<GlApiBinding.evq>("glGetTexParameterIiv", -1, out this.aeyo, true);
		this.llo<GlApiBinding.evr>("glGetTexParameterIuiv", -1, out this.aeyp, true);
		this.llo<GlApiBinding.evs>("glGetTexParameteriv", -1, out this.aeyq, true);
		this.llo<GlApiBinding.ewp>("glGetTransformFeedbackVarying", -1, out this.aezn, true);
		this.llo<GlApiBinding.ewq>("glGetUniformBlockIndex", -1, out this.aezo, true);
		this.llo<GlApiBinding.ewr>("glGetUniformdv", -1, out this.aezp, true);
		this.llo<GlApiBinding.ews>("glGetUniformfv", -1, out this.aezq, true);
		this.llo<GlApiBinding.ewv>("glGetUniformIndices", -1, out this.aezt, true);
		this.llo<GlApiBinding.eww>("glGetUniformiv", -1, out this.aezu, true);
		this.llo<GlApiBinding.ewx>("glGetUniformLocation", -1, out this.aezv, true);
		this.llo<GlApiBinding.ewy>("glGetUniformSubroutineuiv", -1, out this.aezw, true);
		this.llo<GlApiBinding.exb>("glGetUniformuiv", -1, out this.aezz, true);
		this.llo<GlApiBinding.exj>("glGetVertexAttribdv", -1, out this.afah, true);
		this.llo<GlApiBinding.exk>("glGetVertexAttribfv", -1, out this.afai, true);
		this.llo<GlApiBinding.exl>("glGetVertexAttribIiv", -1, out this.afaj, true);
		this.llo<GlApiBinding.exm>("glGetVertexAttribIuiv", -1, out this.afak, true);
		this.llo<GlApiBinding.exn>("glGetVertexAttribiv", -1, out this.afal, true);
		this.llo<GlApiBinding.exo>("glGetVertexAttribLdv", -1, out this.afam, true);
		this.llo<GlApiBinding.exs>("glGetVertexAttribPointerv", -1, out this.afaq, true);
		this.llo<GlApiBinding.exu>("glHint", -1, out this.afas, true);
		this.llo<GlApiBinding.eyg>("glIsBuffer", -1, out this.afbe, true);
		this.llo<GlApiBinding.eyj>("glIsEnabled", -1, out this.afbh, true);
		// afbi is reloaded later from glIsEnabledIndexedEXT.
		this.llo<GlApiBinding.eyk>("glIsEnabledi", -1, out this.afbi, true);
		this.llo<GlApiBinding.eyl>("glIsFramebuffer", -1, out this.afbj, true);
		this.llo<GlApiBinding.eyt>("glIsProgram", -1, out this.afbr, true);
		this.llo<GlApiBinding.eyu>("glIsProgramPipeline", -1, out this.afbs, true);
		this.llo<GlApiBinding.eyv>("glIsQuery", -1, out this.afbt, true);
		this.llo<GlApiBinding.eyw>("glIsRenderbuffer", -1, out this.afbu, true);
		this.llo<GlApiBinding.eyx>("glIsSampler", -1, out this.afbv, true);
		this.llo<GlApiBinding.eyy>("glIsShader", -1, out this.afbw, true);
		this.llo<GlApiBinding.eza>("glIsSync", -1, out this.afby, true);
		this.llo<GlApiBinding.ezb>("glIsTexture", -1, out this.afbz, true);
		this.llo<GlApiBinding.eze>("glIsTransformFeedback", -1, out this.afcc, true);
		this.llo<GlApiBinding.ezf>("glIsVertexArray", -1, out this.afcd, true);
		this.llo<GlApiBinding.ezh>("glLineWidth", -1, out this.afcf, true);
		this.llo<GlApiBinding.ezi>("glLinkProgram", -1, out this.afcg, true);
		this.llo<GlApiBinding.ezk>("glLogicOp", -1, out this.afci, true);
		// Buffer mapping fills afcv and afcw. The named-buffer mapping functions loaded later go
		// into afcx, afcz and their EXT counterparts afcy and afda.
		this.llo<GlApiBinding.ezx>("glMapBuffer", -1, out this.afcv, true);
		this.llo<GlApiBinding.ezy>("glMapBufferRange", -1, out this.afcw, true);
		this.llo<GlApiBinding.fbf>("glMinSampleShading", -1, out this.afed, true);
		this.llo<GlApiBinding.fbg>("glMultiDrawArrays", -1, out this.afee, true);
		this.llo<GlApiBinding.fbl>("glMultiDrawElements", -1, out this.afej, true);
		this.llo<GlApiBinding.fbm>("glMultiDrawElementsBaseVertex", -1, out this.afek, true);
		// Tessellation patch parameters come in float-vector and int forms with separate fields;
		// neither is reloaded elsewhere.
		this.llo<GlApiBinding.feo>("glPatchParameterfv", -1, out this.afhm, true);
		this.llo<GlApiBinding.fep>("glPatchParameteri", -1, out this.afhn, true);
		this.llo<GlApiBinding.ffi>("glPauseTransformFeedback", -1, out this.afig, true);
		this.llo<GlApiBinding.ffj>("glPixelStoref", -1, out this.afih, true);
		this.llo<GlApiBinding.ffk>("glPixelStorei", -1, out this.afii, true);
		this.llo<GlApiBinding.ffm>("glPointParameterf", -1, out this.afik, true);
		this.llo<GlApiBinding.ffn>("glPointParameterfv", -1, out this.afil, true);
		this.llo<GlApiBinding.ffo>("glPointParameteri", -1, out this.afim, true);
		this.llo<GlApiBinding.ffp>("glPointParameteriv", -1, out this.afin, true);
		this.llo<GlApiBinding.ffq>("glPointSize", -1, out this.afio, true);
		this.llo<GlApiBinding.ffr>("glPolygonMode", -1, out this.afip, true);
		this.llo<GlApiBinding.ffs>("glPolygonOffset", -1, out this.afiq, true);
		this.llo<GlApiBinding.ffx>("glPrimitiveRestartIndex", -1, out this.afiv, true);
		this.llo<GlApiBinding.ffy>("glProgramBinary", -1, out this.afiw, true);
		this.llo<GlApiBinding.ffz>("glProgramParameteri", -1, out this.afix, true);
		// The ProgramUniform setters take the program object explicitly. Each scalar kind (d, f,
		// i, ui), vector width from 1 to 4 and scalar-or-array form has its own delegate type and
		// field. Adding a variant means adding all three together. The double forms have
		// EXT-suffixed twins in the EXT direct state access block that fill separate fields, for
		// example afja beside afiz.
		this.llo<GlApiBinding.fgb>("glProgramUniform1d", -1, out this.afiz, true);
		this.llo<GlApiBinding.fgd>("glProgramUniform1dv", -1, out this.afjb, true);
		this.llo<GlApiBinding.fgf>("glProgramUniform1f", -1, out this.afjd, true);
		this.llo<GlApiBinding.fgg>("glProgramUniform1fv", -1, out this.afje, true);
		this.llo<GlApiBinding.fgh>("glProgramUniform1i", -1, out this.afjf, true);
		this.llo<GlApiBinding.fgm>("glProgramUniform1iv", -1, out this.afjk, true);
		this.llo<GlApiBinding.fgn>("glProgramUniform1ui", -1, out this.afjl, true);
		this.llo<GlApiBinding.fgs>("glProgramUniform1uiv", -1, out this.afjq, true);
		this.llo<GlApiBinding.fgt>("glProgramUniform2d", -1, out this.afjr, true);
		this.llo<GlApiBinding.fgv>("glProgramUniform2dv", -1, out this.afjt, true);
		this.llo<GlApiBinding.fgx>("glProgramUniform2f", -1, out this.afjv, true);
		this.llo<GlApiBinding.fgy>("glProgramUniform2fv", -1, out this.afjw, true);
		this.llo<GlApiBinding.fgz>("glProgramUniform2i", -1, out this.afjx, true);
		this.llo<GlApiBinding.fhe>("glProgramUniform2iv", -1, out this.afkc, true);
		this.llo<GlApiBinding.fhf>("glProgramUniform2ui", -1, out this.afkd, true);
		this.llo<GlApiBinding.fhk>("glProgramUniform2uiv", -1, out this.afki, true);
		this.llo<GlApiBinding.fhl>("glProgramUniform3d", -1, out this.afkj, true);
		this.llo<GlApiBinding.fhn>("glProgramUniform3dv", -1, out this.afkl, true);
		this.llo<GlApiBinding.fhp>("glProgramUniform3f", -1, out this.afkn, true);
		this.llo<GlApiBinding.fhq>("glProgramUniform3fv", -1, out this.afko, true);
		this.llo<GlApiBinding.fhr>("glProgramUniform3i", -1, out this.afkp, true);
		this.llo<GlApiBinding.fhw>("glProgramUniform3iv", -1, out this.afku, true);
		this.llo<GlApiBinding.fhx>("glProgramUniform3ui", -1, out this.afkv, true);
		this.llo<GlApiBinding.fic>("glProgramUniform3uiv", -1, out this.afla, true);
		this.llo<GlApiBinding.fid>("glProgramUniform4d", -1, out this.aflb, true);
		this.llo<GlApiBinding.fif>("glProgramUniform4dv", -1, out this.afld, true);
		this.llo<GlApiBinding.fih>("glProgramUniform4f", -1, out this.aflf, true);
		this.llo<GlApiBinding.fii>("glProgramUniform4fv", -1, out this.aflg, true);
		this.llo<GlApiBinding.fij>("glProgramUniform4i", -1, out this.aflh, true);
		this.llo<GlApiBinding.fio>("glProgramUniform4iv", -1, out this.aflm, true);
		this.llo<GlApiBinding.fip>("glProgramUniform4ui", -1, out this.afln, true);
		this.llo<GlApiBinding.fiu>("glProgramUniform4uiv", -1, out this.afls, true);
		// Matrix program-uniform setters exist in float (fv) and double (dv) forms for every
		// column-by-row shape from 2 to 4. The double ones also have EXT-suffixed twins in
		// separate fields (afly, afmb and so on).
		this.llo<GlApiBinding.fiz>("glProgramUniformMatrix2dv", -1, out this.aflx, true);
		this.llo<GlApiBinding.fjb>("glProgramUniformMatrix2fv", -1, out this.aflz, true);
		this.llo<GlApiBinding.fjc>("glProgramUniformMatrix2x3dv", -1, out this.afma, true);
		this.llo<GlApiBinding.fje>("glProgramUniformMatrix2x3fv", -1, out this.afmc, true);
		this.llo<GlApiBinding.fjf>("glProgramUniformMatrix2x4dv", -1, out this.afmd, true);
		this.llo<GlApiBinding.fjh>("glProgramUniformMatrix2x4fv", -1, out this.afmf, true);
		this.llo<GlApiBinding.fji>("glProgramUniformMatrix3dv", -1, out this.afmg, true);
		this.llo<GlApiBinding.fjk>("glProgramUniformMatrix3fv", -1, out this.afmi, true);
		this.llo<GlApiBinding.fjl>("glProgramUniformMatrix3x2dv", -1, out this.afmj, true);
		this.llo<GlApiBinding.fjn>("glProgramUniformMatrix3x2fv", -1, out this.afml, true);
		this.llo<GlApiBinding.fjo>("glProgramUniformMatrix3x4dv", -1, out this.afmm, true);
		this.llo<GlApiBinding.fjq>("glProgramUniformMatrix3x4fv", -1, out this.afmo, true);
		this.llo<GlApiBinding.fjr>("glProgramUniformMatrix4dv", -1, out this.afmp, true);
		this.llo<GlApiBinding.fjt>("glProgramUniformMatrix4fv", -1, out this.afmr, true);
		this.llo<GlApiBinding.fju>("glProgramUniformMatrix4x2dv", -1, out this.afms, true);
		this.llo<GlApiBinding.fjw>("glProgramUniformMatrix4x2fv", -1, out this.afmu, true);
		this.llo<GlApiBinding.fjx>("glProgramUniformMatrix4x3dv", -1, out this.afmv, true);
		this.llo<GlApiBinding.fjz>("glProgramUniformMatrix4x3fv", -1, out this.afmx, true);
		this.llo<GlApiBinding.fkc>("glProvokingVertex", -1, out this.afna, true);
		this.llo<GlApiBinding.fkg>("glQueryCounter", -1, out this.afne, true);
		// Pixel read and renderbuffer storage entry points are core only here. The robustness
		// blocks load the bounded read glReadnPixels into its own field afnh.
		this.llo<GlApiBinding.fki>("glReadBuffer", -1, out this.afng, true);
		this.llo<GlApiBinding.fkk>("glReadPixels", -1, out this.afni, true);
		this.llo<GlApiBinding.fkl>("glReleaseShaderCompiler", -1, out this.afnj, true);
		this.llo<GlApiBinding.fkm>("glRenderbufferStorage", -1, out this.afnk, true);
		this.llo<GlApiBinding.fkn>("glRenderbufferStorageMultisample", -1, out this.afnl, true);
		this.llo<GlApiBinding.fks>("glResumeTransformFeedback", -1, out this.afnq, true);
		this.llo<GlApiBinding.fkt>("glSampleCoverage", -1, out this.afnr, true);
		this.llo<GlApiBinding.fku>("glSampleMaski", -1, out this.afns, true);
		// Sampler parameter setters come in float, int, float-vector, int-vector and the two
		// pure-integer vector forms. Each fills its own field, with no second name anywhere in
		// this method.
		this.llo<GlApiBinding.fkv>("glSamplerParameterf", -1, out this.afnt, true);
		this.llo<GlApiBinding.fkw>("glSamplerParameterfv", -1, out this.afnu, true);
		this.llo<GlApiBinding.fkx>("glSamplerParameteri", -1, out this.afnv, true);
		this.llo<GlApiBinding.fky>("glSamplerParameterIiv", -1, out this.afnw, true);
		this.llo<GlApiBinding.fkz>("glSamplerParameterIuiv", -1, out this.afnx, true);
		this.llo<GlApiBinding.fla>("glSamplerParameteriv", -1, out this.afny, true);
		// afoa, afod and afoe below are targets again in the viewport array block, as noted for
		// the depth-range fields.
		this.llo<GlApiBinding.flb>("glScissor", -1, out this.afnz, true);
		this.llo<GlApiBinding.flc>("glScissorArrayv", -1, out this.afoa, true);
		this.llo<GlApiBinding.flf>("glScissorIndexed", -1, out this.afod, true);
		this.llo<GlApiBinding.flg>("glScissorIndexedv", -1, out this.afoe, true);
		// glShaderBinary and glShaderSource fill afoh and afoi. The SPIR-V specialization entry
		// point is loaded separately into afoq by the gl_spirv block and the version 4.6 block.
		this.llo<GlApiBinding.flj>("glShaderBinary", -1, out this.afoh, true);
		this.llo<GlApiBinding.flk>("glShaderSource", -1, out this.afoi, true);
		this.llo<GlApiBinding.flw>("glStencilFunc", -1, out this.afou, true);
		this.llo<GlApiBinding.flx>("glStencilFuncSeparate", -1, out this.afov, true);
		this.llo<GlApiBinding.fly>("glStencilMask", -1, out this.afow, true);
		this.llo<GlApiBinding.flz>("glStencilMaskSeparate", -1, out this.afox, true);
		this.llo<GlApiBinding.fma>("glStencilOp", -1, out this.afoy, true);
		this.llo<GlApiBinding.fmb>("glStencilOpSeparate", -1, out this.afoz, true);
		// afpi is loaded again from glTexBufferARB in the texture buffer object block with the
		// same delegate type fmk. The range form glTexBufferRange goes into afpj elsewhere.
		this.llo<GlApiBinding.fmk>("glTexBuffer", -1, out this.afpi, true);
		this.llo<GlApiBinding.fmn>("glTexImage1D", -1, out this.afpl, true);
		this.llo<GlApiBinding.fmo>("glTexImage2D", -1, out this.afpm, true);
		this.llo<GlApiBinding.fmp>("glTexImage2DMultisample", -1, out this.afpn, true);
		this.llo<GlApiBinding.fmq>("glTexImage3D", -1, out this.afpo, true);
		this.llo<GlApiBinding.fmr>("glTexImage3DMultisample", -1, out this.afpp, true);
		// Texture parameter setters here act on the texture bound to a target. The direct-state
		// blocks load the per-object glTextureParameter* forms into separate fields (afqs through
		// afrd).
		this.llo<GlApiBinding.fmu>("glTexParameterf", -1, out this.afps, true);
		this.llo<GlApiBinding.fmv>("glTexParameterfv", -1, out this.afpt, true);
		this.llo<GlApiBinding.fmw>("glTexParameteri", -1, out this.afpu, true);
		this.llo<GlApiBinding.fmx>("glTexParameterIiv", -1, out this.afpv, true);
		this.llo<GlApiBinding.fmy>("glTexParameterIuiv", -1, out this.afpw, true);
		this.llo<GlApiBinding.fmz>("glTexParameteriv", -1, out this.afpx, true);
		this.llo<GlApiBinding.fnf>("glTexSubImage1D", -1, out this.afqd, true);
		this.llo<GlApiBinding.fng>("glTexSubImage2D", -1, out this.afqe, true);
		this.llo<GlApiBinding.fnh>("glTexSubImage3D", -1, out this.afqf, true);
		this.llo<GlApiBinding.fpb>("glTransformFeedbackVaryings", -1, out this.afry, true);
		// glUniform* setters act on the current program, unlike the ProgramUniform group above.
		// Their field layout mirrors it: one field per scalar kind, width and scalar-or-array
		// form. The 64-bit integer forms come only from the ARB int64 and gpu shader5 blocks.
		this.llo<GlApiBinding.fpd>("glUniform1d", -1, out this.afsa, true);
		this.llo<GlApiBinding.fpe>("glUniform1dv", -1, out this.afsb, true);
		this.llo<GlApiBinding.fpf>("glUniform1f", -1, out this.afsc, true);
		this.llo<GlApiBinding.fpg>("glUniform1fv", -1, out this.afsd, true);
		this.llo<GlApiBinding.fph>("glUniform1i", -1, out this.afse, true);
		this.llo<GlApiBinding.fpm>("glUniform1iv", -1, out this.afsj, true);
		this.llo<GlApiBinding.fpn>("glUniform1ui", -1, out this.afsk, true);
		this.llo<GlApiBinding.fps>("glUniform1uiv", -1, out this.afsp, true);
		this.llo<GlApiBinding.fpt>("glUniform2d", -1, out this.afsq, true);
		this.llo<GlApiBinding.fpu>("glUniform2dv", -1, out this.afsr, true);
		this.llo<GlApiBinding.fpv>("glUniform2f", -1, out this.afss, true);
		this.llo<GlApiBinding.fpw>("glUniform2fv", -1, out this.afst, true);
		this.llo<GlApiBinding.fpx>("glUniform2i", -1, out this.afsu, true);
		this.llo<GlApiBinding.fqc>("glUniform2iv", -1, out this.afsz, true);
		this.llo<GlApiBinding.fqd>("glUniform2ui", -1, out this.afta, true);
		this.llo<GlApiBinding.fqi>("glUniform2uiv", -1, out this.aftf, true);
		this.llo<GlApiBinding.fqj>("glUniform3d", -1, out this.aftg, true);
		this.llo<GlApiBinding.fqk>("glUniform3dv", -1, out this.afth, true);
		this.llo<GlApiBinding.fql>("glUniform3f", -1, out this.afti, true);
		this.llo<GlApiBinding.fqm>("glUniform3fv", -1, out this.aftj, true);
		this.llo<GlApiBinding.fqn>("glUniform3i", -1, out this.aftk, true);
		this.llo<GlApiBinding.fqs>("glUniform3iv", -1, out this.aftp, true);
		this.llo<GlApiBinding.fqt>("glUniform3ui", -1, out this.aftq, true);
		this.llo<GlApiBinding.fqy>("glUniform3uiv", -1, out this.aftv, true);
		this.llo<GlApiBinding.fqz>("glUniform4d", -1, out this.aftw, true);
		this.llo<GlApiBinding.fra>("glUniform4dv", -1, out this.aftx, true);
		this.llo<GlApiBinding.frb>("glUniform4f", -1, out this.afty, true);
		this.llo<GlApiBinding.frc>("glUniform4fv", -1, out this.aftz, true);
		this.llo<GlApiBinding.frd>("glUniform4i", -1, out this.afua, true);
		this.llo<GlApiBinding.fri>("glUniform4iv", -1, out this.afuf, true);
		this.llo<GlApiBinding.frj>("glUniform4ui", -1, out this.afug, true);
		this.llo<GlApiBinding.fro>("glUniform4uiv", -1, out this.aful, true);
		this.llo<GlApiBinding.frp>("glUniformBlockBinding", -1, out this.afum, true);
		// The Uniform matrix setters mirror the program-uniform matrix group but without a program
		// argument. None of these fields is reloaded later.
		this.llo<GlApiBinding.fru>("glUniformMatrix2dv", -1, out this.afur, true);
		this.llo<GlApiBinding.frv>("glUniformMatrix2fv", -1, out this.afus, true);
		this.llo<GlApiBinding.frw>("glUniformMatrix2x3dv", -1, out this.afut, true);
		this.llo<GlApiBinding.frx>("glUniformMatrix2x3fv", -1, out this.afuu, true);
		this.llo<GlApiBinding.fry>("glUniformMatrix2x4dv", -1, out this.afuv, true);
		this.llo<GlApiBinding.frz>("glUniformMatrix2x4fv", -1, out this.afuw, true);
		this.llo<GlApiBinding.fsa>("glUniformMatrix3dv", -1, out this.afux, true);
		this.llo<GlApiBinding.fsb>("glUniformMatrix3fv", -1, out this.afuy, true);
		this.llo<GlApiBinding.fsc>("glUniformMatrix3x2dv", -1, out this.afuz, true);
		this.llo<GlApiBinding.fsd>("glUniformMatrix3x2fv", -1, out this.afva, true);
		this.llo<GlApiBinding.fse>("glUniformMatrix3x4dv", -1, out this.afvb, true);
		this.llo<GlApiBinding.fsf>("glUniformMatrix3x4fv", -1, out this.afvc, true);
		this.llo<GlApiBinding.fsg>("glUniformMatrix4dv", -1, out this.afvd, true);
		this.llo<GlApiBinding.fsh>("glUniformMatrix4fv", -1, out this.afve, true);
		this.llo<GlApiBinding.fsi>("glUniformMatrix4x2dv", -1, out this.afvf, true);
		this.llo<GlApiBinding.fsj>("glUniformMatrix4x2fv", -1, out this.afvg, true);
		this.llo<GlApiBinding.fsk>("glUniformMatrix4x3dv", -1, out this.afvh, true);
		this.llo<GlApiBinding.fsl>("glUniformMatrix4x3fv", -1, out this.afvi, true);
		// glUniformSubroutinesuiv (afvj) pairs with the subroutine index and location getters
		// loaded earlier into aeyh and aeyi.
		this.llo<GlApiBinding.fsm>("glUniformSubroutinesuiv", -1, out this.afvj, true);
		this.llo<GlApiBinding.fsp>("glUnmapBuffer", -1, out this.afvm, true);
		this.llo<GlApiBinding.fss>("glUseProgram", -1, out this.afvp, true);
		this.llo<GlApiBinding.fst>("glUseProgramStages", -1, out this.afvq, true);
		this.llo<GlApiBinding.fsv>("glValidateProgram", -1, out this.afvs, true);
		this.llo<GlApiBinding.fsw>("glValidateProgramPipeline", -1, out this.afvt, true);
		// The classic vertex attribute setters run from here: the 1 to 4 component forms in short,
		// float and double, then the normalized 4N forms. Each name has its own delegate type and
		// field.
		this.llo<GlApiBinding.fty>("glVertexAttrib1d", -1, out this.afwv, true);
		this.llo<GlApiBinding.ftz>("glVertexAttrib1dv", -1, out this.afww, true);
		this.llo<GlApiBinding.fua>("glVertexAttrib1f", -1, out this.afwx, true);
		this.llo<GlApiBinding.fub>("glVertexAttrib1fv", -1, out this.afwy, true);
		this.llo<GlApiBinding.fuc>("glVertexAttrib1s", -1, out this.afwz, true);
		this.llo<GlApiBinding.fud>("glVertexAttrib1sv", -1, out this.afxa, true);
		this.llo<GlApiBinding.fue>("glVertexAttrib2d", -1, out this.afxb, true);
		this.llo<GlApiBinding.fuf>("glVertexAttrib2dv", -1, out this.afxc, true);
		this.llo<GlApiBinding.fug>("glVertexAttrib2f", -1, out this.afxd, true);
		this.llo<GlApiBinding.fuh>("glVertexAttrib2fv", -1, out this.afxe, true);
		this.llo<GlApiBinding.fui>("glVertexAttrib2s", -1, out this.afxf, true);
		this.llo<GlApiBinding.fuj>("glVertexAttrib2sv", -1, out this.afxg, true);
		this.llo<GlApiBinding.fuk>("glVertexAttrib3d", -1, out this.afxh, true);
		this.llo<GlApiBinding.ful>("glVertexAttrib3dv", -1, out this.afxi, true);
		this.llo<GlApiBinding.fum>("glVertexAttrib3f", -1, out this.afxj, true);
		this.llo<GlApiBinding.fun>("glVertexAttrib3fv", -1, out this.afxk, true);
		this.llo<GlApiBinding.fuo>("glVertexAttrib3s", -1, out this.afxl, true);
		this.llo<GlApiBinding.fup>("glVertexAttrib3sv", -1, out this.afxm, true);
		this.llo<GlApiBinding.fuq>("glVertexAttrib4bv", -1, out this.afxn, true);
		this.llo<GlApiBinding.fur>("glVertexAttrib4d", -1, out this.afxo, true);
		this.llo<GlApiBinding.fus>("glVertexAttrib4dv", -1, out this.afxp, true);
		this.llo<GlApiBinding.fut>("glVertexAttrib4f", -1, out this.afxq, true);
		this.llo<GlApiBinding.fuu>("glVertexAttrib4fv", -1, out this.afxr, true);
		this.llo<GlApiBinding.fuv>("glVertexAttrib4iv", -1, out this.afxs, true);
		this.llo<GlApiBinding.fuw>("glVertexAttrib4Nbv", -1, out this.afxt, true);
		this.llo<GlApiBinding.fux>("glVertexAttrib4Niv", -1, out this.afxu, true);
		this.llo<GlApiBinding.fuy>("glVertexAttrib4Nsv", -1, out this.afxv, true);
		this.llo<GlApiBinding.fuz>("glVertexAttrib4Nub", -1, out this.afxw, true);
		this.llo<GlApiBinding.fva>("glVertexAttrib4Nubv", -1, out this.afxx, true);
		this.llo<GlApiBinding.fvb>("glVertexAttrib4Nuiv", -1, out this.afxy, true);
		this.llo<GlApiBinding.fvc>("glVertexAttrib4Nusv", -1, out this.afxz, true);
		this.llo<GlApiBinding.fvd>("glVertexAttrib4s", -1, out this.afya, true);
		this.llo<GlApiBinding.fve>("glVertexAttrib4sv", -1, out this.afyb, true);
		this.llo<GlApiBinding.fvf>("glVertexAttrib4ubv", -1, out this.afyc, true);
		this.llo<GlApiBinding.fvg>("glVertexAttrib4uiv", -1, out this.afyd, true);
		this.llo<GlApiBinding.fvh>("glVertexAttrib4usv", -1, out this.afye, true);
		// glVertexAttribDivisor fills afyg. The binding-based divisor glVertexBindingDivisor is
		// loaded into agas only by the vertex attrib binding block and the version 4.3 block.
		this.llo<GlApiBinding.fvj>("glVertexAttribDivisor", -1, out this.afyg, true);
		this.llo<GlApiBinding.fvm>("glVertexAttribI1i", -1, out this.afyj, true);
		this.llo<GlApiBinding.fvn>("glVertexAttribI1iv", -1, out this.afyk, true);
		this.llo<GlApiBinding.fvo>("glVertexAttribI1ui", -1, out this.afyl, true);
		this.llo<GlApiBinding.fvp>("glVertexAttribI1uiv", -1, out this.afym, true);
		this.llo<GlApiBinding.fvq>("glVertexAttribI2i", -1, out this.afyn, true);
		this.llo<GlApiBinding.fvr>("glVertexAttribI2iv", -1, out this.afyo, true);
		this.llo<GlApiBinding.fvs>("glVertexAttribI2ui", -1, out this.afyp, true);
		this.llo<GlApiBinding.fvt>("glVertexAttribI2uiv", -1, out this.afyq, true);
		this.llo<GlApiBinding.fvu>("glVertexAttribI3i", -1, out this.afyr, true);
		this.llo<GlApiBinding.fvv>("glVertexAttribI3iv", -1, out this.afys, true);
		this.llo<GlApiBinding.fvw>("glVertexAttribI3ui", -1, out this.afyt, true);
		this.llo<GlApiBinding.fvx>("glVertexAttribI3uiv", -1, out this.afyu, true);
		this.llo<GlApiBinding.fvy>("glVertexAttribI4bv", -1, out this.afyv, true);
		this.llo<GlApiBinding.fvz>("glVertexAttribI4i", -1, out this.afyw, true);
		this.llo<GlApiBinding.fwa>("glVertexAttribI4iv", -1, out this.afyx, true);
		this.llo<GlApiBinding.fwb>("glVertexAttribI4sv", -1, out this.afyy, true);
		this.llo<GlApiBinding.fwc>("glVertexAttribI4ubv", -1, out this.afyz, true);
		this.llo<GlApiBinding.fwd>("glVertexAttribI4ui", -1, out this.afza, true);
		this.llo<GlApiBinding.fwe>("glVertexAttribI4uiv", -1, out this.afzb, true);
		this.llo<GlApiBinding.fwf>("glVertexAttribI4usv", -1, out this.afzc, true);
		this.llo<GlApiBinding.fwi>("glVertexAttribIPointer", -1, out this.afzf, true);
		// The double-precision L forms fill afzg through agab. The 64-bit integer L forms come
		// only from the extension blocks further down.
		this.llo<GlApiBinding.fwj>("glVertexAttribL1d", -1, out this.afzg, true);
		this.llo<GlApiBinding.fwk>("glVertexAttribL1dv", -1, out this.afzh, true);
		this.llo<GlApiBinding.fwr>("glVertexAttribL2d", -1, out this.afzo, true);
		this.llo<GlApiBinding.fws>("glVertexAttribL2dv", -1, out this.afzp, true);
		this.llo<GlApiBinding.fwx>("glVertexAttribL3d", -1, out this.afzu, true);
		this.llo<GlApiBinding.fwy>("glVertexAttribL3dv", -1, out this.afzv, true);
		this.llo<GlApiBinding.fxd>("glVertexAttribL4d", -1, out this.agaa, true);
		this.llo<GlApiBinding.fxe>("glVertexAttribL4dv", -1, out this.agab, true);
		// The pointer setters glVertexAttribIPointer, glVertexAttribLPointer and
		// glVertexAttribPointer fill afzf, agai and agar. The packed P forms between them have one
		// field per width and scalar-or-array form.
		this.llo<GlApiBinding.fxl>("glVertexAttribLPointer", -1, out this.agai, true);
		this.llo<GlApiBinding.fxm>("glVertexAttribP1ui", -1, out this.agaj, true);
		this.llo<GlApiBinding.fxn>("glVertexAttribP1uiv", -1, out this.agak, true);
		this.llo<GlApiBinding.fxo>("glVertexAttribP2ui", -1, out this.agal, true);
		this.llo<GlApiBinding.fxp>("glVertexAttribP2uiv", -1, out this.agam, true);
		this.llo<GlApiBinding.fxq>("glVertexAttribP3ui", -1, out this.agan, true);
		this.llo<GlApiBinding.fxr>("glVertexAttribP3uiv", -1, out this.agao, true);
		this.llo<GlApiBinding.fxs>("glVertexAttribP4ui", -1, out this.agap, true);
		this.llo<GlApiBinding.fxt>("glVertexAttribP4uiv", -1, out this.agaq, true);
		this.llo<GlApiBinding.fxu>("glVertexAttribPointer", -1, out this.agar, true);
		// The glViewport field agau is never reloaded. agav, agaw and agax on the next three lines
		// are reloaded in the viewport array block.
		this.llo<GlApiBinding.fxx>("glViewport", -1, out this.agau, true);
		this.llo<GlApiBinding.fxy>("glViewportArrayv", -1, out this.agav, true);
		this.llo<GlApiBinding.fxz>("glViewportIndexedf", -1, out this.agaw, true);
		this.llo<GlApiBinding.fya>("glViewportIndexedfv", -1, out this.agax, true);
		// glWaitSync is the last unconditional load. Everything after this line depends on
		// HasExtension or IsVersionAtLeast, so an entry point added further down is only resolved
		// on drivers that report the matching name or version.
		this.llo<GlApiBinding.fyd>("glWaitSync", -1, out this.agba, true);
		// Every extension block follows this shape. The name test gates the whole block, and
		// supported starts at true. Each load's bool is ANDed in with &=, which does not
		// short-circuit, so every load runs and every out field is assigned even after a false
		// result. When the extension is not reported, nothing in the block runs and its has-flag
		// is not assigned here at all. Example: if the first load returns true and the second
		// false, supported goes true, true, false, and the flag ends false.
		if (this.HasExtension("GL_AMD_framebuffer_multisample_advanced"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.feh>("glNamedRenderbufferStorageMultisampleAdvancedAMD", -1, out this.afhf, false);
			supported &= this.llo<GlApiBinding.fko>("glRenderbufferStorageMultisampleAdvancedAMD", -1, out this.afnm, false);
			this.hasAmdFramebufferMultisampleAdvanced = supported;
		}
		// Eleven loads feed one flag. If, say, the third returns false, supported stays false from
		// then on, the remaining eight loads still execute and assign their fields, and
		// hasAmdPerformanceMonitor ends false.
		if (this.HasExtension("GL_AMD_performance_monitor"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eeg>("glBeginPerfMonitorAMD", -1, out this.aehe, false);
			supported &= this.llo<GlApiBinding.eko>("glDeletePerfMonitorsAMD", -1, out this.aenm, false);
			supported &= this.llo<GlApiBinding.enj>("glEndPerfMonitorAMD", -1, out this.aeqh, false);
			supported &= this.llo<GlApiBinding.eot>("glGenPerfMonitorsAMD", -1, out this.aerr, false);
			supported &= this.llo<GlApiBinding.etm>("glGetPerfMonitorCounterDataAMD", -1, out this.aewk, false);
			supported &= this.llo<GlApiBinding.etn>("glGetPerfMonitorCounterInfoAMD", -1, out this.aewl, false);
			supported &= this.llo<GlApiBinding.eto>("glGetPerfMonitorCountersAMD", -1, out this.aewm, false);
			supported &= this.llo<GlApiBinding.etp>("glGetPerfMonitorCounterStringAMD", -1, out this.aewn, false);
			supported &= this.llo<GlApiBinding.etq>("glGetPerfMonitorGroupsAMD", -1, out this.aewo, false);
			supported &= this.llo<GlApiBinding.etr>("glGetPerfMonitorGroupStringAMD", -1, out this.aewp, false);
			supported &= this.llo<GlApiBinding.fli>("glSelectPerfMonitorCountersAMD", -1, out this.afog, false);
			this.hasAmdPerformanceMonitor = supported;
		}
		// aeoy, aepj and aepl are loaded again under the same core names in the version 4.2 block,
		// which runs later. Because out always assigns, on a context that passes the 4.2 test
		// those later loads decide what the three fields finally hold.
		if (this.HasExtension("GL_ARB_base_instance"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ema>("glDrawArraysInstancedBaseInstance", -1, out this.aeoy, false);
			supported &= this.llo<GlApiBinding.eml>("glDrawElementsInstancedBaseInstance", -1, out this.aepj, false);
			supported &= this.llo<GlApiBinding.emn>("glDrawElementsInstancedBaseVertexBaseInstance", -1, out this.aepl, false);
			this.hasArbBaseInstance = supported;
		}
		// Sixteen loads feed hasArbBindlessTexture, including the two 64-bit vertex attribute
		// entry points. One missing export among them leaves the flag false even when every handle
		// function resolved.
		if (this.HasExtension("GL_ARB_bindless_texture"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqp>("glGetImageHandleARB", -1, out this.aetn, false);
			supported &= this.llo<GlApiBinding.evt>("glGetTextureHandleARB", -1, out this.aeyr, false);
			supported &= this.llo<GlApiBinding.ewj>("glGetTextureSamplerHandleARB", -1, out this.aezh, false);
			supported &= this.llo<GlApiBinding.exq>("glGetVertexAttribLui64vARB", -1, out this.afao, false);
			supported &= this.llo<GlApiBinding.eym>("glIsImageHandleResidentARB", -1, out this.afbk, false);
			supported &= this.llo<GlApiBinding.ezc>("glIsTextureHandleResidentARB", -1, out this.afca, false);
			supported &= this.llo<GlApiBinding.ezn>("glMakeImageHandleNonResidentARB", -1, out this.afcl, false);
			supported &= this.llo<GlApiBinding.ezp>("glMakeImageHandleResidentARB", -1, out this.afcn, false);
			supported &= this.llo<GlApiBinding.ezt>("glMakeTextureHandleNonResidentARB", -1, out this.afcr, false);
			supported &= this.llo<GlApiBinding.ezv>("glMakeTextureHandleResidentARB", -1, out this.afct, false);
			supported &= this.llo<GlApiBinding.fiv>("glProgramUniformHandleui64ARB", -1, out this.aflt, false);
			supported &= this.llo<GlApiBinding.fix>("glProgramUniformHandleui64vARB", -1, out this.aflv, false);
			supported &= this.llo<GlApiBinding.frq>("glUniformHandleui64ARB", -1, out this.afun, false);
			supported &= this.llo<GlApiBinding.frs>("glUniformHandleui64vARB", -1, out this.afup, false);
			supported &= this.llo<GlApiBinding.fwn>("glVertexAttribL1ui64ARB", -1, out this.afzk, false);
			supported &= this.llo<GlApiBinding.fwp>("glVertexAttribL1ui64vARB", -1, out this.afzm, false);
			this.hasArbBindlessTexture = supported;
		}
		// A single-load block reduces to flag equals load result when the extension is reported.
		// aeja is loaded again under the same name by the version 4.4 block.
		if (this.HasExtension("GL_ARB_buffer_storage"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.egc>("glBufferStorage", -1, out this.aeja, false);
			this.hasArbBufferStorage = supported;
		}
		// aemz is written only here, so calling it is meaningful only when hasArbClEvent was set
		// true.
		if (this.HasExtension("GL_ARB_cl_event"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ekb>("glCreateSyncFromCLeventARB", -1, out this.aemz, false);
			this.hasArbClEvent = supported;
		}
		// aeji and aejm are loaded again under the same names by the version 4.3 block, which runs
		// later.
		if (this.HasExtension("GL_ARB_clear_buffer_object"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.egk>("glClearBufferData", -1, out this.aeji, false);
			supported &= this.llo<GlApiBinding.ego>("glClearBufferSubData", -1, out this.aejm, false);
			this.hasArbClearBufferObject = supported;
		}
		// aekb and aekc are targets again in the version 4.4 block.
		if (this.HasExtension("GL_ARB_clear_texture"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ehd>("glClearTexImage", -1, out this.aekb, false);
			supported &= this.llo<GlApiBinding.ehe>("glClearTexSubImage", -1, out this.aekc, false);
			this.hasArbClearTexture = supported;
		}
		// aekf is loaded again from glClipControl in the version 4.5 block.
		if (this.HasExtension("GL_ARB_clip_control"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ehh>("glClipControl", -1, out this.aekf, false);
			this.hasArbClipControl = supported;
		}
		// Extensions that add no entry points loaded here get their flag straight from
		// HasExtension. Such a flag is assigned on every run, true exactly when the name is
		// reported, unlike block flags, which are left untouched when the name is missing.
		this.hasArbCompressedTexturePixelStorage = this.HasExtension("GL_ARB_compressed_texture_pixel_storage");
		// aeos and aeou are reloaded under the same names by the version 4.3 block.
		if (this.HasExtension("GL_ARB_compute_shader"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.elu>("glDispatchCompute", -1, out this.aeos, false);
			supported &= this.llo<GlApiBinding.elw>("glDispatchComputeIndirect", -1, out this.aeou, false);
			this.hasArbComputeShader = supported;
		}
		// aeot is loaded only here, so the variable-size dispatch is available only through this
		// extension's flag.
		if (this.HasExtension("GL_ARB_compute_variable_group_size"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.elv>("glDispatchComputeGroupSizeARB", -1, out this.aeot, false);
			this.hasArbComputeVariableGroupSize = supported;
		}
		this.hasArbConditionalRenderInverted = this.HasExtension("GL_ARB_conditional_render_inverted");
		// aell is reloaded under the same name by the version 4.3 block.
		if (this.HasExtension("GL_ARB_copy_image"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ein>("glCopyImageSubData", -1, out this.aell, false);
			this.hasArbCopyImage = supported;
		}
		this.hasArbCullDistance = this.HasExtension("GL_ARB_cull_distance");
		// The four ARB-suffixed names go into aene, aenf, aeng and aesz. The KHR debug block and
		// the version 4.3 block later load the same four fields with unsuffixed names. aesz is the
		// delegate InvokeBufferCall calls, and hasArbDebugOutput is one of the three flags
		// GetMaxDebugMessageLength checks.
		if (this.HasExtension("GL_ARB_debug_output"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ekg>("glDebugMessageCallbackARB", -1, out this.aene, false);
			supported &= this.llo<GlApiBinding.ekh>("glDebugMessageControlARB", -1, out this.aenf, false);
			supported &= this.llo<GlApiBinding.eki>("glDebugMessageInsertARB", -1, out this.aeng, false);
			supported &= this.llo<GlApiBinding.eqb>("glGetDebugMessageLogARB", -1, out this.aesz, false);
			this.hasArbDebugOutput = supported;
		}
		// All 97 loads in this block feed hasArbDirectStateAccess, so one missing export clears
		// it. The version 4.5 block loads the same names into the same fields again, after this
		// block.
		if (this.HasExtension("GL_ARB_direct_state_access"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efe>("glBindTextureUnit", -1, out this.aeic, false);
			supported &= this.llo<GlApiBinding.efw>("glBlitNamedFramebuffer", -1, out this.aeiu, false);
			supported &= this.llo<GlApiBinding.egg>("glCheckNamedFramebufferStatus", -1, out this.aeje, false);
			supported &= this.llo<GlApiBinding.egu>("glClearNamedBufferData", -1, out this.aejs, false);
			supported &= this.llo<GlApiBinding.egw>("glClearNamedBufferSubData", -1, out this.aeju, false);
			supported &= this.llo<GlApiBinding.egy>("glClearNamedFramebufferfi", -1, out this.aejw, false);
			supported &= this.llo<GlApiBinding.egz>("glClearNamedFramebufferfv", -1, out this.aejx, false);
			supported &= this.llo<GlApiBinding.eha>("glClearNamedFramebufferiv", -1, out this.aejy, false);
			supported &= this.llo<GlApiBinding.ehb>("glClearNamedFramebufferuiv", -1, out this.aejz, false);
			supported &= this.llo<GlApiBinding.eie>("glCompressedTextureSubImage1D", -1, out this.aelc, false);
			supported &= this.llo<GlApiBinding.eig>("glCompressedTextureSubImage2D", -1, out this.aele, false);
			supported &= this.llo<GlApiBinding.eii>("glCompressedTextureSubImage3D", -1, out this.aelg, false);
			supported &= this.llo<GlApiBinding.eit>("glCopyNamedBufferSubData", -1, out this.aelr, false);
			supported &= this.llo<GlApiBinding.ejc>("glCopyTextureSubImage1D", -1, out this.aema, false);
			supported &= this.llo<GlApiBinding.eje>("glCopyTextureSubImage2D", -1, out this.aemc, false);
			supported &= this.llo<GlApiBinding.ejg>("glCopyTextureSubImage3D", -1, out this.aeme, false);
			supported &= this.llo<GlApiBinding.ejo>("glCreateBuffers", -1, out this.aemm, false);
			supported &= this.llo<GlApiBinding.ejq>("glCreateFramebuffers", -1, out this.aemo, false);
			supported &= this.llo<GlApiBinding.ejt>("glCreateProgramPipelines", -1, out this.aemr, false);
			supported &= this.llo<GlApiBinding.eju>("glCreateQueries", -1, out this.aems, false);
			supported &= this.llo<GlApiBinding.ejv>("glCreateRenderbuffers", -1, out this.aemt, false);
			supported &= this.llo<GlApiBinding.ejw>("glCreateSamplers", -1, out this.aemu, false);
			supported &= this.llo<GlApiBinding.ekc>("glCreateTextures", -1, out this.aena, false);
			supported &= this.llo<GlApiBinding.ekd>("glCreateTransformFeedbacks", -1, out this.aenb, false);
			supported &= this.llo<GlApiBinding.eke>("glCreateVertexArrays", -1, out this.aenc, false);
			supported &= this.llo<GlApiBinding.elq>("glDisableVertexArrayAttrib", -1, out this.aeoo, false);
			supported &= this.llo<GlApiBinding.ene>("glEnableVertexArrayAttrib", -1, out this.aeqc, false);
			supported &= this.llo<GlApiBinding.ent>("glFlushMappedNamedBufferRange", -1, out this.aeqr, false);
			supported &= this.llo<GlApiBinding.eop>("glGenerateTextureMipmap", -1, out this.aern, false);
			supported &= this.llo<GlApiBinding.epx>("glGetCompressedTextureImage", -1, out this.aesv, false);
			supported &= this.llo<GlApiBinding.ero>("glGetNamedBufferParameteri64v", -1, out this.aeum, false);
			supported &= this.llo<GlApiBinding.erp>("glGetNamedBufferParameteriv", -1, out this.aeun, false);
			supported &= this.llo<GlApiBinding.ers>("glGetNamedBufferPointerv", -1, out this.aeuq, false);
			supported &= this.llo<GlApiBinding.eru>("glGetNamedBufferSubData", -1, out this.aeus, false);
			supported &= this.llo<GlApiBinding.erw>("glGetNamedFramebufferAttachmentParameteriv", -1, out this.aeuu, false);
			supported &= this.llo<GlApiBinding.ery>("glGetNamedFramebufferParameteriv", -1, out this.aeuw, false);
			supported &= this.llo<GlApiBinding.esg>("glGetNamedRenderbufferParameteriv", -1, out this.aeve, false);
			supported &= this.llo<GlApiBinding.eul>("glGetQueryBufferObjecti64v", -1, out this.aexj, false);
			supported &= this.llo<GlApiBinding.eum>("glGetQueryBufferObjectiv", -1, out this.aexk, false);
			supported &= this.llo<GlApiBinding.eun>("glGetQueryBufferObjectui64v", -1, out this.aexl, false);
			supported &= this.llo<GlApiBinding.euo>("glGetQueryBufferObjectuiv", -1, out this.aexm, false);
			supported &= this.llo<GlApiBinding.evv>("glGetTextureImage", -1, out this.aeyt, false);
			supported &= this.llo<GlApiBinding.evx>("glGetTextureLevelParameterfv", -1, out this.aeyv, false);
			supported &= this.llo<GlApiBinding.evz>("glGetTextureLevelParameteriv", -1, out this.aeyx, false);
			supported &= this.llo<GlApiBinding.ewb>("glGetTextureParameterfv", -1, out this.aeyz, false);
			supported &= this.llo<GlApiBinding.ewd>("glGetTextureParameterIiv", -1, out this.aezb, false);
			supported &= this.llo<GlApiBinding.ewf>("glGetTextureParameterIuiv", -1, out this.aezd, false);
			supported &= this.llo<GlApiBinding.ewh>("glGetTextureParameteriv", -1, out this.aezf, false);
			supported &= this.llo<GlApiBinding.ewm>("glGetTransformFeedbacki_v", -1, out this.aezk, false);
			supported &= this.llo<GlApiBinding.ewn>("glGetTransformFeedbacki64_v", -1, out this.aezl, false);
			supported &= this.llo<GlApiBinding.ewo>("glGetTransformFeedbackiv", -1, out this.aezm, false);
			supported &= this.llo<GlApiBinding.exc>("glGetVertexArrayIndexed64iv", -1, out this.afaa, false);
			supported &= this.llo<GlApiBinding.exd>("glGetVertexArrayIndexediv", -1, out this.afab, false);
			supported &= this.llo<GlApiBinding.exg>("glGetVertexArrayiv", -1, out this.afae, false);
			supported &= this.llo<GlApiBinding.eyb>("glInvalidateNamedFramebufferData", -1, out this.afaz, false);
			supported &= this.llo<GlApiBinding.eyc>("glInvalidateNamedFramebufferSubData", -1, out this.afba, false);
			supported &= this.llo<GlApiBinding.ezz>("glMapNamedBuffer", -1, out this.afcx, false);
			supported &= this.llo<GlApiBinding.fab>("glMapNamedBufferRange", -1, out this.afcz, false);
			supported &= this.llo<GlApiBinding.fct>("glNamedBufferData", -1, out this.affr, false);
			// affw and affx on the next line are also loaded by the EXT direct state access block
			// under EXT-suffixed names, and then by the version 4.5 block. When all three run, the
			// order is ARB name, EXT name, then core name.
			supported &= this.llo<GlApiBinding.fcy>("glNamedBufferStorage", -1, out this.affw, false);
			supported &= this.llo<GlApiBinding.fcz>("glNamedBufferSubData", -1, out this.affx, false);
			supported &= this.llo<GlApiBinding.fdb>("glNamedFramebufferDrawBuffer", -1, out this.affz, false);
			supported &= this.llo<GlApiBinding.fdc>("glNamedFramebufferDrawBuffers", -1, out this.afga, false);
			supported &= this.llo<GlApiBinding.fdd>("glNamedFramebufferParameteri", -1, out this.afgb, false);
			supported &= this.llo<GlApiBinding.fdf>("glNamedFramebufferReadBuffer", -1, out this.afgd, false);
			supported &= this.llo<GlApiBinding.fdg>("glNamedFramebufferRenderbuffer", -1, out this.afge, false);
			supported &= this.llo<GlApiBinding.fdk>("glNamedFramebufferTexture", -1, out this.afgi, false);
			supported &= this.llo<GlApiBinding.fdq>("glNamedFramebufferTextureLayer", -1, out this.afgo, false);
			supported &= this.llo<GlApiBinding.fee>("glNamedRenderbufferStorage", -1, out this.afhc, false);
			supported &= this.llo<GlApiBinding.feg>("glNamedRenderbufferStorageMultisample", -1, out this.afhe, false);
			supported &= this.llo<GlApiBinding.fnl>("glTextureBuffer", -1, out this.afqj, false);
			supported &= this.llo<GlApiBinding.fnn>("glTextureBufferRange", -1, out this.afql, false);
			supported &= this.llo<GlApiBinding.fnu>("glTextureParameterf", -1, out this.afqs, false);
			supported &= this.llo<GlApiBinding.fnw>("glTextureParameterfv", -1, out this.afqu, false);
			supported &= this.llo<GlApiBinding.fny>("glTextureParameteri", -1, out this.afqw, false);
			supported &= this.llo<GlApiBinding.foa>("glTextureParameterIiv", -1, out this.afqy, false);
			supported &= this.llo<GlApiBinding.foc>("glTextureParameterIuiv", -1, out this.afra, false);
			supported &= this.llo<GlApiBinding.foe>("glTextureParameteriv", -1, out this.afrc, false);
			supported &= this.llo<GlApiBinding.foh>("glTextureStorage1D", -1, out this.afrf, false);
			supported &= this.llo<GlApiBinding.foj>("glTextureStorage2D", -1, out this.afrh, false);
			supported &= this.llo<GlApiBinding.fol>("glTextureStorage2DMultisample", -1, out this.afrj, false);
			supported &= this.llo<GlApiBinding.fon>("glTextureStorage3D", -1, out this.afrl, false);
			supported &= this.llo<GlApiBinding.fop>("glTextureStorage3DMultisample", -1, out this.afrn, false);
			supported &= this.llo<GlApiBinding.fos>("glTextureSubImage1D", -1, out this.afrp, false);
			supported &= this.llo<GlApiBinding.fou>("glTextureSubImage2D", -1, out this.afrr, false);
			supported &= this.llo<GlApiBinding.fow>("glTextureSubImage3D", -1, out this.afrt, false);
			supported &= this.llo<GlApiBinding.foz>("glTransformFeedbackBufferBase", -1, out this.afrw, false);
			supported &= this.llo<GlApiBinding.fpa>("glTransformFeedbackBufferRange", -1, out this.afrx, false);
			supported &= this.llo<GlApiBinding.fsq>("glUnmapNamedBuffer", -1, out this.afvn, false);
			supported &= this.llo<GlApiBinding.fsx>("glVertexArrayAttribBinding", -1, out this.afvu, false);
			supported &= this.llo<GlApiBinding.fsy>("glVertexArrayAttribFormat", -1, out this.afvv, false);
			supported &= this.llo<GlApiBinding.fsz>("glVertexArrayAttribIFormat", -1, out this.afvw, false);
			supported &= this.llo<GlApiBinding.fta>("glVertexArrayAttribLFormat", -1, out this.afvx, false);
			supported &= this.llo<GlApiBinding.ftb>("glVertexArrayBindingDivisor", -1, out this.afvy, false);
			supported &= this.llo<GlApiBinding.ftf>("glVertexArrayElementBuffer", -1, out this.afwc, false);
			supported &= this.llo<GlApiBinding.ftv>("glVertexArrayVertexBuffer", -1, out this.afws, false);
			supported &= this.llo<GlApiBinding.ftw>("glVertexArrayVertexBuffers", -1, out this.afwt, false);
			this.hasArbDirectStateAccess = supported;
		}
		this.hasArbEnhancedLayouts = this.HasExtension("GL_ARB_enhanced_layouts");
		// afec is loaded again from the same name by the version 4.5 block.
		if (this.HasExtension("GL_ARB_ES3_1_compatibility"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbe>("glMemoryBarrierByRegion", -1, out this.afec, false);
			this.hasArbEs31Compatibility = supported;
		}
		// afiu is loaded only here.
		if (this.HasExtension("GL_ARB_ES3_2_compatibility"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ffw>("glPrimitiveBoundingBoxARB", -1, out this.afiu, false);
			this.hasArbEs32Compatibility = supported;
		}
		this.hasArbEs3Compatibility = this.HasExtension("GL_ARB_ES3_compatibility");
		this.hasArbExplicitUniformLocation = this.HasExtension("GL_ARB_explicit_uniform_location");
		// aeqy and aetj are loaded again under the same names by the version 4.3 block.
		if (this.HasExtension("GL_ARB_framebuffer_no_attachments"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eoa>("glFramebufferParameteri", -1, out this.aeqy, false);
			supported &= this.llo<GlApiBinding.eql>("glGetFramebufferParameteriv", -1, out this.aetj, false);
			this.hasArbFramebufferNoAttachments = supported;
		}
		// Two of the three loads reuse the delegate types and fields of the core
		// glFramebufferTexture and glFramebufferTextureLayer lines. When this extension is
		// reported, aerd and aeri therefore receive the ARB-suffixed loads, with false as the last
		// argument. Only aerh is new.
		if (this.HasExtension("GL_ARB_geometry_shader4"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eof>("glFramebufferTextureARB", -1, out this.aerd, false);
			supported &= this.llo<GlApiBinding.eoj>("glFramebufferTextureFaceARB", -1, out this.aerh, false);
			supported &= this.llo<GlApiBinding.eok>("glFramebufferTextureLayerARB", -1, out this.aeri, false);
			this.hasArbGeometryShader4 = supported;
		}
		// aesx and aezj are loaded again under the same names by the version 4.5 block.
		if (this.HasExtension("GL_ARB_get_texture_sub_image"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.epz>("glGetCompressedTextureSubImage", -1, out this.aesx, false);
			supported &= this.llo<GlApiBinding.ewl>("glGetTextureSubImage", -1, out this.aezj, false);
			this.hasArbGetTextureSubImage = supported;
		}
		// afoq is loaded again from glSpecializeShader, without the suffix and with the same
		// delegate type, by the version 4.6 block.
		if (this.HasExtension("GL_ARB_gl_spirv"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fls>("glSpecializeShaderARB", -1, out this.afoq, false);
			this.hasArbGlSpirv = supported;
		}
		// Thirty-six loads, all feeding hasArbGpuShaderInt64: the uniform and program-uniform
		// setters for signed and unsigned 64-bit scalars and vectors, plus their getters. These
		// fields are separate from the gpu shader5 block's 64-bit fields.
		if (this.HasExtension("GL_ARB_gpu_shader_int64"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.est>("glGetnUniformi64vARB", -1, out this.aevr, false);
			supported &= this.llo<GlApiBinding.esw>("glGetnUniformui64vARB", -1, out this.aevu, false);
			supported &= this.llo<GlApiBinding.ewt>("glGetUniformi64vARB", -1, out this.aezr, false);
			supported &= this.llo<GlApiBinding.ewz>("glGetUniformui64vARB", -1, out this.aezx, false);
			supported &= this.llo<GlApiBinding.fgi>("glProgramUniform1i64ARB", -1, out this.afjg, false);
			supported &= this.llo<GlApiBinding.fgk>("glProgramUniform1i64vARB", -1, out this.afji, false);
			supported &= this.llo<GlApiBinding.fgo>("glProgramUniform1ui64ARB", -1, out this.afjm, false);
			supported &= this.llo<GlApiBinding.fgq>("glProgramUniform1ui64vARB", -1, out this.afjo, false);
			supported &= this.llo<GlApiBinding.fha>("glProgramUniform2i64ARB", -1, out this.afjy, false);
			supported &= this.llo<GlApiBinding.fhc>("glProgramUniform2i64vARB", -1, out this.afka, false);
			supported &= this.llo<GlApiBinding.fhg>("glProgramUniform2ui64ARB", -1, out this.afke, false);
			supported &= this.llo<GlApiBinding.fhi>("glProgramUniform2ui64vARB", -1, out this.afkg, false);
			supported &= this.llo<GlApiBinding.fhs>("glProgramUniform3i64ARB", -1, out this.afkq, false);
			supported &= this.llo<GlApiBinding.fhu>("glProgramUniform3i64vARB", -1, out this.afks, false);
			supported &= this.llo<GlApiBinding.fhy>("glProgramUniform3ui64ARB", -1, out this.afkw, false);
			supported &= this.llo<GlApiBinding.fia>("glProgramUniform3ui64vARB", -1, out this.afky, false);
			supported &= this.llo<GlApiBinding.fik>("glProgramUniform4i64ARB", -1, out this.afli, false);
			supported &= this.llo<GlApiBinding.fim>("glProgramUniform4i64vARB", -1, out this.aflk, false);
			supported &= this.llo<GlApiBinding.fiq>("glProgramUniform4ui64ARB", -1, out this.aflo, false);
			supported &= this.llo<GlApiBinding.fis>("glProgramUniform4ui64vARB", -1, out this.aflq, false);
			supported &= this.llo<GlApiBinding.fpi>("glUniform1i64ARB", -1, out this.afsf, false);
			supported &= this.llo<GlApiBinding.fpk>("glUniform1i64vARB", -1, out this.afsh, false);
			supported &= this.llo<GlApiBinding.fpo>("glUniform1ui64ARB", -1, out this.afsl, false);
			supported &= this.llo<GlApiBinding.fpq>("glUniform1ui64vARB", -1, out this.afsn, false);
			supported &= this.llo<GlApiBinding.fpy>("glUniform2i64ARB", -1, out this.afsv, false);
			supported &= this.llo<GlApiBinding.fqa>("glUniform2i64vARB", -1, out this.afsx, false);
			supported &= this.llo<GlApiBinding.fqe>("glUniform2ui64ARB", -1, out this.aftb, false);
			supported &= this.llo<GlApiBinding.fqg>("glUniform2ui64vARB", -1, out this.aftd, false);
			supported &= this.llo<GlApiBinding.fqo>("glUniform3i64ARB", -1, out this.aftl, false);
			supported &= this.llo<GlApiBinding.fqq>("glUniform3i64vARB", -1, out this.aftn, false);
			supported &= this.llo<GlApiBinding.fqu>("glUniform3ui64ARB", -1, out this.aftr, false);
			supported &= this.llo<GlApiBinding.fqw>("glUniform3ui64vARB", -1, out this.aftt, false);
			supported &= this.llo<GlApiBinding.fre>("glUniform4i64ARB", -1, out this.afub, false);
			supported &= this.llo<GlApiBinding.frg>("glUniform4i64vARB", -1, out this.afud, false);
			supported &= this.llo<GlApiBinding.frk>("glUniform4ui64ARB", -1, out this.afuh, false);
			supported &= this.llo<GlApiBinding.frm>("glUniform4ui64vARB", -1, out this.afuj, false);
			this.hasArbGpuShaderInt64 = supported;
		}
		// afei and afeo are loaded again under the unsuffixed names by the version 4.6 block.
		if (this.HasExtension("GL_ARB_indirect_parameters"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbk>("glMultiDrawArraysIndirectCountARB", -1, out this.afei, false);
			supported &= this.llo<GlApiBinding.fbq>("glMultiDrawElementsIndirectCountARB", -1, out this.afeo, false);
			this.hasArbIndirectParameters = supported;
		}
		// aetw is loaded again from the same name by the version 4.2 block.
		if (this.HasExtension("GL_ARB_internalformat_query"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqy>("glGetInternalformativ", -1, out this.aetw, false);
			this.hasArbInternalformatQuery = supported;
		}
		// Here the load result is discarded and the flag is set true outright, so
		// hasArbInternalformatQuery2 follows the extension name alone. aetv still receives
		// whatever the load produced. The version 4.3 block loads aetv again, also without using
		// the result.
		if (this.HasExtension("GL_ARB_internalformat_query2"))
		{
			this.llo<GlApiBinding.eqx>("glGetInternalformati64v", -1, out this.aetv, false);
			this.hasArbInternalformatQuery2 = true;
		}
		// Six invalidate entry points, all reloaded under the same names by the version 4.3 block.
		if (this.HasExtension("GL_ARB_invalidate_subdata"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.exy>("glInvalidateBufferData", -1, out this.afaw, false);
			supported &= this.llo<GlApiBinding.exz>("glInvalidateBufferSubData", -1, out this.afax, false);
			supported &= this.llo<GlApiBinding.eya>("glInvalidateFramebuffer", -1, out this.afay, false);
			supported &= this.llo<GlApiBinding.eyd>("glInvalidateSubFramebuffer", -1, out this.afbb, false);
			supported &= this.llo<GlApiBinding.eye>("glInvalidateTexImage", -1, out this.afbc, false);
			supported &= this.llo<GlApiBinding.eyf>("glInvalidateTexSubImage", -1, out this.afbd, false);
			this.hasArbInvalidateSubdata = supported;
		}
		this.hasArbMapBufferAlignment = this.HasExtension("GL_ARB_map_buffer_alignment");
		// Six multi-bind entry points, all reloaded under the same names by the version 4.4 block.
		if (this.HasExtension("GL_ARB_multi_bind"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eep>("glBindBuffersBase", -1, out this.aehn, false);
			supported &= this.llo<GlApiBinding.eeq>("glBindBuffersRange", -1, out this.aeho, false);
			supported &= this.llo<GlApiBinding.eev>("glBindImageTextures", -1, out this.aeht, false);
			supported &= this.llo<GlApiBinding.efa>("glBindSamplers", -1, out this.aehy, false);
			supported &= this.llo<GlApiBinding.efd>("glBindTextures", -1, out this.aeib, false);
			supported &= this.llo<GlApiBinding.efi>("glBindVertexBuffers", -1, out this.aeig, false);
			this.hasArbMultiBind = supported;
		}
		// afef and afel are reloaded under the same names by the version 4.3 block.
		if (this.HasExtension("GL_ARB_multi_draw_indirect"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbh>("glMultiDrawArraysIndirect", -1, out this.afef, false);
			supported &= this.llo<GlApiBinding.fbn>("glMultiDrawElementsIndirect", -1, out this.afel, false);
			this.hasArbMultiDrawIndirect = supported;
		}
		// afea is loaded again from the KHR-suffixed name in the KHR parallel shader compile
		// block, which runs later with the same delegate type fbc.
		if (this.HasExtension("GL_ARB_parallel_shader_compile"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbc>("glMaxShaderCompilerThreadsARB", -1, out this.afea, false);
			this.hasArbParallelShaderCompile = supported;
		}
		this.hasArbPipelineStatisticsQuery = this.HasExtension("GL_ARB_pipeline_statistics_query");
		// afir has three writers in this method: this block, the EXT polygon offset clamp block
		// and the version 4.6 block, in that order. The last one that runs decides the field's
		// value.
		if (this.HasExtension("GL_ARB_polygon_offset_clamp"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fft>("glPolygonOffsetClamp", -1, out this.afir, false);
			this.hasArbPolygonOffsetClamp = supported;
		}
		// Six program interface entry points, all reloaded under the same names by the version 4.3
		// block.
		if (this.HasExtension("GL_ARB_program_interface_query"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eua>("glGetProgramInterfaceiv", -1, out this.aewy, false);
			supported &= this.llo<GlApiBinding.euf>("glGetProgramResourceIndex", -1, out this.aexd, false);
			supported &= this.llo<GlApiBinding.eug>("glGetProgramResourceiv", -1, out this.aexe, false);
			supported &= this.llo<GlApiBinding.euh>("glGetProgramResourceLocation", -1, out this.aexf, false);
			supported &= this.llo<GlApiBinding.eui>("glGetProgramResourceLocationIndex", -1, out this.aexg, false);
			supported &= this.llo<GlApiBinding.euj>("glGetProgramResourceName", -1, out this.aexh, false);
			this.hasArbProgramInterfaceQuery = supported;
		}
		this.hasArbQueryBufferObject = this.HasExtension("GL_ARB_query_buffer_object");
		// Eight loads. Most of the ARB-suffixed getters here fill fields separate from the
		// unsuffixed ones that the KHR robustness and version 4.5 blocks use; for example, aetm
		// here versus aetl there for the reset status. Only afnh, the bounded pixel read, is
		// shared, and it is written again by both of those blocks.
		if (this.HasExtension("GL_ARB_robustness"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqo>("glGetGraphicsResetStatusARB", -1, out this.aetm, false);
			supported &= this.llo<GlApiBinding.esl>("glGetnCompressedTexImageARB", -1, out this.aevj, false);
			supported &= this.llo<GlApiBinding.eso>("glGetnTexImageARB", -1, out this.aevm, false);
			supported &= this.llo<GlApiBinding.esq>("glGetnUniformdvARB", -1, out this.aevo, false);
			supported &= this.llo<GlApiBinding.ess>("glGetnUniformfvARB", -1, out this.aevq, false);
			supported &= this.llo<GlApiBinding.esv>("glGetnUniformivARB", -1, out this.aevt, false);
			supported &= this.llo<GlApiBinding.esy>("glGetnUniformuivARB", -1, out this.aevw, false);
			supported &= this.llo<GlApiBinding.fkj>("glReadnPixelsARB", -1, out this.afnh, false);
			this.hasArbRobustness = supported;
		}
		// The three fields here are loaded only in this block.
		if (this.HasExtension("GL_ARB_sample_locations"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eno>("glEvaluateDepthValuesARB", -1, out this.aeqm, false);
			supported &= this.llo<GlApiBinding.eod>("glFramebufferSampleLocationsfvARB", -1, out this.aerb, false);
			supported &= this.llo<GlApiBinding.fdi>("glNamedFramebufferSampleLocationsfvARB", -1, out this.afgg, false);
			this.hasArbSampleLocations = supported;
		}
		// aerz is loaded again from the same name by the version 4.2 block.
		if (this.HasExtension("GL_ARB_shader_atomic_counters"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.epb>("glGetActiveAtomicCounterBufferiv", -1, out this.aerz, false);
			this.hasArbShaderAtomicCounters = supported;
		}
		// aehs and afeb are loaded again under the same names by the version 4.2 block.
		if (this.HasExtension("GL_ARB_shader_image_load_store"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eeu>("glBindImageTexture", -1, out this.aehs, false);
			supported &= this.llo<GlApiBinding.fbd>("glMemoryBarrier", -1, out this.afeb, false);
			this.hasArbShaderImageLoadStore = supported;
		}
		// afoj is loaded again from the same name by the version 4.3 block.
		if (this.HasExtension("GL_ARB_shader_storage_buffer_object"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fll>("glShaderStorageBlockBinding", -1, out this.afoj, false);
			this.hasArbShaderStorageBufferObject = supported;
		}
		// Six include-related entry points, loaded only here, all feeding
		// hasArbShadingLanguageInclude.
		if (this.HasExtension("GL_ARB_shading_language_include"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eho>("glCompileShaderIncludeARB", -1, out this.aekm, false);
			supported &= this.llo<GlApiBinding.ekm>("glDeleteNamedStringARB", -1, out this.aenk, false);
			supported &= this.llo<GlApiBinding.esi>("glGetNamedStringARB", -1, out this.aevg, false);
			supported &= this.llo<GlApiBinding.esj>("glGetNamedStringivARB", -1, out this.aevh, false);
			supported &= this.llo<GlApiBinding.eyp>("glIsNamedStringARB", -1, out this.afbn, false);
			supported &= this.llo<GlApiBinding.fek>("glNamedStringARB", -1, out this.afhi, false);
			this.hasArbShadingLanguageInclude = supported;
		}
		// Only the first load counts toward the flag. The two named-buffer variants, one
		// ARB-suffixed and one EXT-suffixed, are loaded into afft and affu but their results are
		// dropped, so hasArbSparseBuffer says nothing about those two fields.
		if (this.HasExtension("GL_ARB_sparse_buffer"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ega>("glBufferPageCommitmentARB", -1, out this.aeiy, false);
			this.llo<GlApiBinding.fcv>("glNamedBufferPageCommitmentARB", -1, out this.afft, false);
			this.llo<GlApiBinding.fcw>("glNamedBufferPageCommitmentEXT", -1, out this.affu, false);
			this.hasArbSparseBuffer = supported;
		}
		// afpq is loaded only here.
		if (this.HasExtension("GL_ARB_sparse_texture"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fms>("glTexPageCommitmentARB", -1, out this.afpq, false);
			this.hasArbSparseTexture = supported;
		}
		this.hasArbSpirvExtensions = this.HasExtension("GL_ARB_spirv_extensions");
		this.hasArbStencilTexturing = this.HasExtension("GL_ARB_stencil_texturing");
		// afqh is loaded again from the same name by the version 4.5 block. The vendor texture
		// barrier block uses a separate field, afqi.
		if (this.HasExtension("GL_ARB_texture_barrier"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fnj>("glTextureBarrier", -1, out this.afqh, false);
			this.hasArbTextureBarrier = supported;
		}
		// afpi, first filled by the core glTexBuffer line, receives the ARB-suffixed load here
		// with the same delegate type fmk.
		if (this.HasExtension("GL_ARB_texture_buffer_object"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fmk>("glTexBufferARB", -1, out this.afpi, false);
			this.hasArbTextureBufferObject = supported;
		}
		// afpj is loaded again from the same name by the version 4.3 block.
		if (this.HasExtension("GL_ARB_texture_buffer_range"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fml>("glTexBufferRange", -1, out this.afpj, false);
			this.hasArbTextureBufferRange = supported;
		}
		// These five sampling and compression flags come straight from HasExtension; none of them
		// gates an entry point in this class.
		this.hasArbTextureCompressionBptc = this.HasExtension("GL_ARB_texture_compression_bptc");
		this.hasArbTextureFilterAnisotropic = this.HasExtension("GL_ARB_texture_filter_anisotropic");
		this.hasArbTextureFilterMinmax = this.HasExtension("GL_ARB_texture_filter_minmax");
		this.hasArbTextureGather = this.HasExtension("GL_ARB_texture_gather");
		this.hasArbTextureMirrorClampToEdge = this.HasExtension("GL_ARB_texture_mirror_clamp_to_edge");
		// afpy, afpz and afqb have three writers: this block, the EXT texture storage block under
		// EXT-suffixed names, and the version 4.2 block. They run in that order.
		if (this.HasExtension("GL_ARB_texture_storage"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fna>("glTexStorage1D", -1, out this.afpy, false);
			supported &= this.llo<GlApiBinding.fnb>("glTexStorage2D", -1, out this.afpz, false);
			supported &= this.llo<GlApiBinding.fnd>("glTexStorage3D", -1, out this.afqb, false);
			this.hasArbTextureStorage = supported;
		}
		// afqa and afqc are loaded again under the same names by the version 4.3 block.
		if (this.HasExtension("GL_ARB_texture_storage_multisample"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fnc>("glTexStorage2DMultisample", -1, out this.afqa, false);
			supported &= this.llo<GlApiBinding.fne>("glTexStorage3DMultisample", -1, out this.afqc, false);
			this.hasArbTextureStorageMultisample = supported;
		}
		// afrv is loaded again from the same name by the version 4.3 block.
		if (this.HasExtension("GL_ARB_texture_view"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.foy>("glTextureView", -1, out this.afrv, false);
			this.hasArbTextureView = supported;
		}
		// aepr and aept are loaded again under the same names by the version 4.2 block.
		if (this.HasExtension("GL_ARB_transform_feedback_instanced"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.emt>("glDrawTransformFeedbackInstanced", -1, out this.aepr, false);
			supported &= this.llo<GlApiBinding.emv>("glDrawTransformFeedbackStreamInstanced", -1, out this.aept, false);
			this.hasArbTransformFeedbackInstanced = supported;
		}
		this.hasArbTransformFeedbackOverflowQuery = this.HasExtension("GL_ARB_transform_feedback_overflow_query");
		// Six loads, all reloaded under the same names by the version 4.3 block, which runs after
		// this one.
		if (this.HasExtension("GL_ARB_vertex_attrib_binding"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efh>("glBindVertexBuffer", -1, out this.aeif, false);
			supported &= this.llo<GlApiBinding.fvi>("glVertexAttribBinding", -1, out this.afyf, false);
			supported &= this.llo<GlApiBinding.fvk>("glVertexAttribFormat", -1, out this.afyh, false);
			supported &= this.llo<GlApiBinding.fwg>("glVertexAttribIFormat", -1, out this.afzd, false);
			supported &= this.llo<GlApiBinding.fxj>("glVertexAttribLFormat", -1, out this.agag, false);
			supported &= this.llo<GlApiBinding.fxv>("glVertexBindingDivisor", -1, out this.agas, false);
			this.hasArbVertexAttribBinding = supported;
		}
		// Ten of the twelve loads feed the flag, and each of those ten reloads a field the core
		// list already filled under the same name. The two double-precision depth-range loads with
		// vendor suffixes go into aeod and aeoi with their results dropped, so their absence does
		// not affect hasArbViewportArray.
		if (this.HasExtension("GL_ARB_viewport_array"))
		{
			bool supported = true;
			this.llo<GlApiBinding.elf>("glDepthRangeArraydvNV", -1, out this.aeod, false);
			supported &= this.llo<GlApiBinding.elg>("glDepthRangeArrayv", -1, out this.aeoe, false);
			supported &= this.llo<GlApiBinding.elj>("glDepthRangeIndexed", -1, out this.aeoh, false);
			this.llo<GlApiBinding.elk>("glDepthRangeIndexeddNV", -1, out this.aeoi, false);
			supported &= this.llo<GlApiBinding.eqc>("glGetDoublei_v", -1, out this.aeta, false);
			supported &= this.llo<GlApiBinding.eqg>("glGetFloati_v", -1, out this.aete, false);
			supported &= this.llo<GlApiBinding.flc>("glScissorArrayv", -1, out this.afoa, false);
			supported &= this.llo<GlApiBinding.flf>("glScissorIndexed", -1, out this.afod, false);
			supported &= this.llo<GlApiBinding.flg>("glScissorIndexedv", -1, out this.afoe, false);
			supported &= this.llo<GlApiBinding.fxy>("glViewportArrayv", -1, out this.agav, false);
			supported &= this.llo<GlApiBinding.fxz>("glViewportIndexedf", -1, out this.agaw, false);
			supported &= this.llo<GlApiBinding.fya>("glViewportIndexedfv", -1, out this.agax, false);
			this.hasArbViewportArray = supported;
		}
		// aevy and afce are loaded only here and do not share fields with the KHR debug labelling
		// entry points.
		if (this.HasExtension("GL_EXT_debug_label"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eta>("glGetObjectLabelEXT", -1, out this.aevy, false);
			supported &= this.llo<GlApiBinding.ezg>("glLabelObjectEXT", -1, out this.afce, false);
			this.hasExtDebugLabel = supported;
		}
		// Three marker entry points, loaded only here.
		if (this.HasExtension("GL_EXT_debug_marker"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.exw>("glInsertEventMarkerEXT", -1, out this.afau, false);
			supported &= this.llo<GlApiBinding.ffv>("glPopGroupMarkerEXT", -1, out this.afit, false);
			supported &= this.llo<GlApiBinding.fkf>("glPushGroupMarkerEXT", -1, out this.afnd, false);
			this.hasExtDebugMarker = supported;
		}
		// This block has 218 loads, and 215 of them feed hasExtDirectStateAccess. The three
		// unsized texture storage loads further down are dropped. Several fields here are shared
		// with earlier or later blocks: the indexed enables, the indexed getters, the named buffer
		// storage and data, and the matrix stack entry points also loaded by the path rendering
		// block.
		if (this.HasExtension("GL_EXT_direct_state_access"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eew>("glBindMultiTextureEXT", -1, out this.aehu, false);
			supported &= this.llo<GlApiBinding.egh>("glCheckNamedFramebufferStatusEXT", -1, out this.aejf, false);
			supported &= this.llo<GlApiBinding.egv>("glClearNamedBufferDataEXT", -1, out this.aejt, false);
			supported &= this.llo<GlApiBinding.egx>("glClearNamedBufferSubDataEXT", -1, out this.aejv, false);
			supported &= this.llo<GlApiBinding.ehf>("glClientAttribDefaultEXT", -1, out this.aekd, false);
			supported &= this.llo<GlApiBinding.ehp>("glCompressedMultiTexImage1DEXT", -1, out this.aekn, false);
			supported &= this.llo<GlApiBinding.ehq>("glCompressedMultiTexImage2DEXT", -1, out this.aeko, false);
			supported &= this.llo<GlApiBinding.ehr>("glCompressedMultiTexImage3DEXT", -1, out this.aekp, false);
			supported &= this.llo<GlApiBinding.ehs>("glCompressedMultiTexSubImage1DEXT", -1, out this.aekq, false);
			supported &= this.llo<GlApiBinding.eht>("glCompressedMultiTexSubImage2DEXT", -1, out this.aekr, false);
			supported &= this.llo<GlApiBinding.ehu>("glCompressedMultiTexSubImage3DEXT", -1, out this.aeks, false);
			supported &= this.llo<GlApiBinding.eib>("glCompressedTextureImage1DEXT", -1, out this.aekz, false);
			supported &= this.llo<GlApiBinding.eic>("glCompressedTextureImage2DEXT", -1, out this.aela, false);
			supported &= this.llo<GlApiBinding.eid>("glCompressedTextureImage3DEXT", -1, out this.aelb, false);
			supported &= this.llo<GlApiBinding.eif>("glCompressedTextureSubImage1DEXT", -1, out this.aeld, false);
			supported &= this.llo<GlApiBinding.eih>("glCompressedTextureSubImage2DEXT", -1, out this.aelf, false);
			supported &= this.llo<GlApiBinding.eij>("glCompressedTextureSubImage3DEXT", -1, out this.aelh, false);
			supported &= this.llo<GlApiBinding.eio>("glCopyMultiTexImage1DEXT", -1, out this.aelm, false);
			supported &= this.llo<GlApiBinding.eip>("glCopyMultiTexImage2DEXT", -1, out this.aeln, false);
			supported &= this.llo<GlApiBinding.eiq>("glCopyMultiTexSubImage1DEXT", -1, out this.aelo, false);
			supported &= this.llo<GlApiBinding.eir>("glCopyMultiTexSubImage2DEXT", -1, out this.aelp, false);
			supported &= this.llo<GlApiBinding.eis>("glCopyMultiTexSubImage3DEXT", -1, out this.aelq, false);
			supported &= this.llo<GlApiBinding.eja>("glCopyTextureImage1DEXT", -1, out this.aely, false);
			supported &= this.llo<GlApiBinding.ejb>("glCopyTextureImage2DEXT", -1, out this.aelz, false);
			supported &= this.llo<GlApiBinding.ejd>("glCopyTextureSubImage1DEXT", -1, out this.aemb, false);
			supported &= this.llo<GlApiBinding.ejf>("glCopyTextureSubImage2DEXT", -1, out this.aemd, false);
			supported &= this.llo<GlApiBinding.ejh>("glCopyTextureSubImage3DEXT", -1, out this.aemf, false);
			// The client-state indexed forms fill aeol, aeom, aepz and aeqa, which are loaded only
			// here. The next line's aeon and, further on, aeqb were first filled by the core
			// glDisablei and glEnablei lines.
			supported &= this.llo<GlApiBinding.eln>("glDisableClientStateiEXT", -1, out this.aeol, false);
			supported &= this.llo<GlApiBinding.elo>("glDisableClientStateIndexedEXT", -1, out this.aeom, false);
			supported &= this.llo<GlApiBinding.elp>("glDisableIndexedEXT", -1, out this.aeon, false);
			supported &= this.llo<GlApiBinding.elr>("glDisableVertexArrayAttribEXT", -1, out this.aeop, false);
			supported &= this.llo<GlApiBinding.els>("glDisableVertexArrayEXT", -1, out this.aeoq, false);
			supported &= this.llo<GlApiBinding.enb>("glEnableClientStateiEXT", -1, out this.aepz, false);
			supported &= this.llo<GlApiBinding.enc>("glEnableClientStateIndexedEXT", -1, out this.aeqa, false);
			supported &= this.llo<GlApiBinding.end>("glEnableIndexedEXT", -1, out this.aeqb, false);
			supported &= this.llo<GlApiBinding.enf>("glEnableVertexArrayAttribEXT", -1, out this.aeqd, false);
			supported &= this.llo<GlApiBinding.eng>("glEnableVertexArrayEXT", -1, out this.aeqe, false);
			supported &= this.llo<GlApiBinding.enu>("glFlushMappedNamedBufferRangeEXT", -1, out this.aeqs, false);
			supported &= this.llo<GlApiBinding.enx>("glFramebufferDrawBufferEXT", -1, out this.aeqv, false);
			supported &= this.llo<GlApiBinding.eny>("glFramebufferDrawBuffersEXT", -1, out this.aeqw, false);
			supported &= this.llo<GlApiBinding.eob>("glFramebufferReadBufferEXT", -1, out this.aeqz, false);
			supported &= this.llo<GlApiBinding.eoo>("glGenerateMultiTexMipmapEXT", -1, out this.aerm, false);
			supported &= this.llo<GlApiBinding.eoq>("glGenerateTextureMipmapEXT", -1, out this.aero, false);
			// aesl and, a few lines down, aetr receive the EXT indexed getter names here. They
			// reuse the delegate types from the core glGetBooleani_v and glGetIntegeri_v lines.
			supported &= this.llo<GlApiBinding.epn>("glGetBooleanIndexedvEXT", -1, out this.aesl, false);
			supported &= this.llo<GlApiBinding.epv>("glGetCompressedMultiTexImageEXT", -1, out this.aest, false);
			supported &= this.llo<GlApiBinding.epy>("glGetCompressedTextureImageEXT", -1, out this.aesw, false);
			supported &= this.llo<GlApiBinding.eqm>("glGetFramebufferParameterivEXT", -1, out this.aetk, false);
			supported &= this.llo<GlApiBinding.eqt>("glGetIntegerIndexedvEXT", -1, out this.aetr, false);
			supported &= this.llo<GlApiBinding.erc>("glGetMultiTexEnvfvEXT", -1, out this.aeua, false);
			supported &= this.llo<GlApiBinding.erd>("glGetMultiTexEnvivEXT", -1, out this.aeub, false);
			supported &= this.llo<GlApiBinding.ere>("glGetMultiTexGendvEXT", -1, out this.aeuc, false);
			supported &= this.llo<GlApiBinding.erf>("glGetMultiTexGenfvEXT", -1, out this.aeud, false);
			supported &= this.llo<GlApiBinding.erg>("glGetMultiTexGenivEXT", -1, out this.aeue, false);
			supported &= this.llo<GlApiBinding.erh>("glGetMultiTexImageEXT", -1, out this.aeuf, false);
			supported &= this.llo<GlApiBinding.eri>("glGetMultiTexLevelParameterfvEXT", -1, out this.aeug, false);
			supported &= this.llo<GlApiBinding.erj>("glGetMultiTexLevelParameterivEXT", -1, out this.aeuh, false);
			supported &= this.llo<GlApiBinding.erk>("glGetMultiTexParameterfvEXT", -1, out this.aeui, false);
			supported &= this.llo<GlApiBinding.erl>("glGetMultiTexParameterIivEXT", -1, out this.aeuj, false);
			supported &= this.llo<GlApiBinding.erm>("glGetMultiTexParameterIuivEXT", -1, out this.aeuk, false);
			supported &= this.llo<GlApiBinding.ern>("glGetMultiTexParameterivEXT", -1, out this.aeul, false);
			supported &= this.llo<GlApiBinding.erq>("glGetNamedBufferParameterivEXT", -1, out this.aeuo, false);
			supported &= this.llo<GlApiBinding.ert>("glGetNamedBufferPointervEXT", -1, out this.aeur, false);
			supported &= this.llo<GlApiBinding.erv>("glGetNamedBufferSubDataEXT", -1, out this.aeut, false);
			supported &= this.llo<GlApiBinding.erx>("glGetNamedFramebufferAttachmentParameterivEXT", -1, out this.aeuv, false);
			supported &= this.llo<GlApiBinding.erz>("glGetNamedFramebufferParameterivEXT", -1, out this.aeux, false);
			supported &= this.llo<GlApiBinding.esa>("glGetNamedProgramivEXT", -1, out this.aeuy, false);
			supported &= this.llo<GlApiBinding.esb>("glGetNamedProgramLocalParameterdvEXT", -1, out this.aeuz, false);
			supported &= this.llo<GlApiBinding.esc>("glGetNamedProgramLocalParameterfvEXT", -1, out this.aeva, false);
			supported &= this.llo<GlApiBinding.esd>("glGetNamedProgramLocalParameterIivEXT", -1, out this.aevb, false);
			supported &= this.llo<GlApiBinding.ese>("glGetNamedProgramLocalParameterIuivEXT", -1, out this.aevc, false);
			supported &= this.llo<GlApiBinding.esf>("glGetNamedProgramStringEXT", -1, out this.aevd, false);
			supported &= this.llo<GlApiBinding.esh>("glGetNamedRenderbufferParameterivEXT", -1, out this.aevf, false);
			supported &= this.llo<GlApiBinding.etv>("glGetPointeri_vEXT", -1, out this.aewt, false);
			supported &= this.llo<GlApiBinding.etw>("glGetPointerIndexedvEXT", -1, out this.aewu, false);
			supported &= this.llo<GlApiBinding.evw>("glGetTextureImageEXT", -1, out this.aeyu, false);
			supported &= this.llo<GlApiBinding.evy>("glGetTextureLevelParameterfvEXT", -1, out this.aeyw, false);
			supported &= this.llo<GlApiBinding.ewa>("glGetTextureLevelParameterivEXT", -1, out this.aeyy, false);
			supported &= this.llo<GlApiBinding.ewc>("glGetTextureParameterfvEXT", -1, out this.aeza, false);
			supported &= this.llo<GlApiBinding.ewe>("glGetTextureParameterIivEXT", -1, out this.aezc, false);
			supported &= this.llo<GlApiBinding.ewg>("glGetTextureParameterIuivEXT", -1, out this.aeze, false);
			supported &= this.llo<GlApiBinding.ewi>("glGetTextureParameterivEXT", -1, out this.aezg, false);
			supported &= this.llo<GlApiBinding.exe>("glGetVertexArrayIntegeri_vEXT", -1, out this.afac, false);
			supported &= this.llo<GlApiBinding.exf>("glGetVertexArrayIntegervEXT", -1, out this.afad, false);
			supported &= this.llo<GlApiBinding.exh>("glGetVertexArrayPointeri_vEXT", -1, out this.afaf, false);
			supported &= this.llo<GlApiBinding.exi>("glGetVertexArrayPointervEXT", -1, out this.afag, false);
			// afbi receives glIsEnabledIndexedEXT, reusing the delegate type of the core
			// glIsEnabledi line.
			supported &= this.llo<GlApiBinding.eyk>("glIsEnabledIndexedEXT", -1, out this.afbi, false);
			supported &= this.llo<GlApiBinding.faa>("glMapNamedBufferEXT", -1, out this.afcy, false);
			supported &= this.llo<GlApiBinding.fac>("glMapNamedBufferRangeEXT", -1, out this.afda, false);
			// The nineteen matrix entry points from here to glMatrixTranslatefEXT are loaded again
			// under identical names by the path rendering block. That block runs later, so when
			// both extensions are reported its loads are the final writes to afdb through afdz.
			supported &= this.llo<GlApiBinding.fad>("glMatrixFrustumEXT", -1, out this.afdb, false);
			supported &= this.llo<GlApiBinding.fag>("glMatrixLoaddEXT", -1, out this.afde, false);
			supported &= this.llo<GlApiBinding.fah>("glMatrixLoadfEXT", -1, out this.afdf, false);
			supported &= this.llo<GlApiBinding.fai>("glMatrixLoadIdentityEXT", -1, out this.afdg, false);
			supported &= this.llo<GlApiBinding.fak>("glMatrixLoadTransposedEXT", -1, out this.afdi, false);
			supported &= this.llo<GlApiBinding.fal>("glMatrixLoadTransposefEXT", -1, out this.afdj, false);
			supported &= this.llo<GlApiBinding.fao>("glMatrixMultdEXT", -1, out this.afdm, false);
			supported &= this.llo<GlApiBinding.fap>("glMatrixMultfEXT", -1, out this.afdn, false);
			supported &= this.llo<GlApiBinding.far>("glMatrixMultTransposedEXT", -1, out this.afdp, false);
			supported &= this.llo<GlApiBinding.fas>("glMatrixMultTransposefEXT", -1, out this.afdq, false);
			supported &= this.llo<GlApiBinding.fat>("glMatrixOrthoEXT", -1, out this.afdr, false);
			supported &= this.llo<GlApiBinding.fau>("glMatrixPopEXT", -1, out this.afds, false);
			supported &= this.llo<GlApiBinding.fav>("glMatrixPushEXT", -1, out this.afdt, false);
			supported &= this.llo<GlApiBinding.faw>("glMatrixRotatedEXT", -1, out this.afdu, false);
			supported &= this.llo<GlApiBinding.fax>("glMatrixRotatefEXT", -1, out this.afdv, false);
			supported &= this.llo<GlApiBinding.fay>("glMatrixScaledEXT", -1, out this.afdw, false);
			supported &= this.llo<GlApiBinding.faz>("glMatrixScalefEXT", -1, out this.afdx, false);
			supported &= this.llo<GlApiBinding.fba>("glMatrixTranslatedEXT", -1, out this.afdy, false);
			supported &= this.llo<GlApiBinding.fbb>("glMatrixTranslatefEXT", -1, out this.afdz, false);
			supported &= this.llo<GlApiBinding.fbt>("glMultiTexBufferEXT", -1, out this.afer, false);
			supported &= this.llo<GlApiBinding.fbu>("glMultiTexCoordPointerEXT", -1, out this.afes, false);
			supported &= this.llo<GlApiBinding.fbv>("glMultiTexEnvfEXT", -1, out this.afet, false);
			supported &= this.llo<GlApiBinding.fbw>("glMultiTexEnvfvEXT", -1, out this.afeu, false);
			supported &= this.llo<GlApiBinding.fbx>("glMultiTexEnviEXT", -1, out this.afev, false);
			supported &= this.llo<GlApiBinding.fby>("glMultiTexEnvivEXT", -1, out this.afew, false);
			supported &= this.llo<GlApiBinding.fbz>("glMultiTexGendEXT", -1, out this.afex, false);
			supported &= this.llo<GlApiBinding.fca>("glMultiTexGendvEXT", -1, out this.afey, false);
			supported &= this.llo<GlApiBinding.fcb>("glMultiTexGenfEXT", -1, out this.afez, false);
			supported &= this.llo<GlApiBinding.fcc>("glMultiTexGenfvEXT", -1, out this.affa, false);
			supported &= this.llo<GlApiBinding.fcd>("glMultiTexGeniEXT", -1, out this.affb, false);
			supported &= this.llo<GlApiBinding.fce>("glMultiTexGenivEXT", -1, out this.affc, false);
			supported &= this.llo<GlApiBinding.fcf>("glMultiTexImage1DEXT", -1, out this.affd, false);
			supported &= this.llo<GlApiBinding.fcg>("glMultiTexImage2DEXT", -1, out this.affe, false);
			supported &= this.llo<GlApiBinding.fch>("glMultiTexImage3DEXT", -1, out this.afff, false);
			supported &= this.llo<GlApiBinding.fci>("glMultiTexParameterfEXT", -1, out this.affg, false);
			supported &= this.llo<GlApiBinding.fcj>("glMultiTexParameterfvEXT", -1, out this.affh, false);
			supported &= this.llo<GlApiBinding.fck>("glMultiTexParameteriEXT", -1, out this.affi, false);
			supported &= this.llo<GlApiBinding.fcl>("glMultiTexParameterIivEXT", -1, out this.affj, false);
			supported &= this.llo<GlApiBinding.fcm>("glMultiTexParameterIuivEXT", -1, out this.affk, false);
			supported &= this.llo<GlApiBinding.fcn>("glMultiTexParameterivEXT", -1, out this.affl, false);
			supported &= this.llo<GlApiBinding.fco>("glMultiTexRenderbufferEXT", -1, out this.affm, false);
			supported &= this.llo<GlApiBinding.fcp>("glMultiTexSubImage1DEXT", -1, out this.affn, false);
			supported &= this.llo<GlApiBinding.fcq>("glMultiTexSubImage2DEXT", -1, out this.affo, false);
			supported &= this.llo<GlApiBinding.fcr>("glMultiTexSubImage3DEXT", -1, out this.affp, false);
			supported &= this.llo<GlApiBinding.fcu>("glNamedBufferDataEXT", -1, out this.affs, false);
			// affw and affx on the next line were loaded under unsuffixed names by the ARB direct
			// state access block. The version 4.5 block writes them again afterwards.
			supported &= this.llo<GlApiBinding.fcy>("glNamedBufferStorageEXT", -1, out this.affw, false);
			supported &= this.llo<GlApiBinding.fcz>("glNamedBufferSubDataEXT", -1, out this.affx, false);
			supported &= this.llo<GlApiBinding.fda>("glNamedCopyBufferSubDataEXT", -1, out this.affy, false);
			supported &= this.llo<GlApiBinding.fde>("glNamedFramebufferParameteriEXT", -1, out this.afgc, false);
			supported &= this.llo<GlApiBinding.fdh>("glNamedFramebufferRenderbufferEXT", -1, out this.afgf, false);
			supported &= this.llo<GlApiBinding.fdl>("glNamedFramebufferTexture1DEXT", -1, out this.afgj, false);
			supported &= this.llo<GlApiBinding.fdm>("glNamedFramebufferTexture2DEXT", -1, out this.afgk, false);
			supported &= this.llo<GlApiBinding.fdn>("glNamedFramebufferTexture3DEXT", -1, out this.afgl, false);
			supported &= this.llo<GlApiBinding.fdo>("glNamedFramebufferTextureEXT", -1, out this.afgm, false);
			supported &= this.llo<GlApiBinding.fdp>("glNamedFramebufferTextureFaceEXT", -1, out this.afgn, false);
			supported &= this.llo<GlApiBinding.fdr>("glNamedFramebufferTextureLayerEXT", -1, out this.afgp, false);
			supported &= this.llo<GlApiBinding.fds>("glNamedProgramLocalParameter4dEXT", -1, out this.afgq, false);
			supported &= this.llo<GlApiBinding.fdt>("glNamedProgramLocalParameter4dvEXT", -1, out this.afgr, false);
			supported &= this.llo<GlApiBinding.fdu>("glNamedProgramLocalParameter4fEXT", -1, out this.afgs, false);
			supported &= this.llo<GlApiBinding.fdv>("glNamedProgramLocalParameter4fvEXT", -1, out this.afgt, false);
			supported &= this.llo<GlApiBinding.fdw>("glNamedProgramLocalParameterI4iEXT", -1, out this.afgu, false);
			supported &= this.llo<GlApiBinding.fdx>("glNamedProgramLocalParameterI4ivEXT", -1, out this.afgv, false);
			supported &= this.llo<GlApiBinding.fdy>("glNamedProgramLocalParameterI4uiEXT", -1, out this.afgw, false);
			supported &= this.llo<GlApiBinding.fdz>("glNamedProgramLocalParameterI4uivEXT", -1, out this.afgx, false);
			supported &= this.llo<GlApiBinding.fea>("glNamedProgramLocalParameters4fvEXT", -1, out this.afgy, false);
			supported &= this.llo<GlApiBinding.feb>("glNamedProgramLocalParametersI4ivEXT", -1, out this.afgz, false);
			supported &= this.llo<GlApiBinding.fec>("glNamedProgramLocalParametersI4uivEXT", -1, out this.afha, false);
			supported &= this.llo<GlApiBinding.fed>("glNamedProgramStringEXT", -1, out this.afhb, false);
			supported &= this.llo<GlApiBinding.fef>("glNamedRenderbufferStorageEXT", -1, out this.afhd, false);
			supported &= this.llo<GlApiBinding.fei>("glNamedRenderbufferStorageMultisampleCoverageEXT", -1, out this.afhg, false);
			supported &= this.llo<GlApiBinding.fej>("glNamedRenderbufferStorageMultisampleEXT", -1, out this.afhh, false);
			// The double program-uniform setters with the EXT suffix fill fields separate from the
			// core double setters, so code holding the core field does not see these loads.
			supported &= this.llo<GlApiBinding.fgc>("glProgramUniform1dEXT", -1, out this.afja, false);
			supported &= this.llo<GlApiBinding.fge>("glProgramUniform1dvEXT", -1, out this.afjc, false);
			supported &= this.llo<GlApiBinding.fgu>("glProgramUniform2dEXT", -1, out this.afjs, false);
			supported &= this.llo<GlApiBinding.fgw>("glProgramUniform2dvEXT", -1, out this.afju, false);
			supported &= this.llo<GlApiBinding.fhm>("glProgramUniform3dEXT", -1, out this.afkk, false);
			supported &= this.llo<GlApiBinding.fho>("glProgramUniform3dvEXT", -1, out this.afkm, false);
			supported &= this.llo<GlApiBinding.fie>("glProgramUniform4dEXT", -1, out this.aflc, false);
			supported &= this.llo<GlApiBinding.fig>("glProgramUniform4dvEXT", -1, out this.afle, false);
			supported &= this.llo<GlApiBinding.fja>("glProgramUniformMatrix2dvEXT", -1, out this.afly, false);
			supported &= this.llo<GlApiBinding.fjd>("glProgramUniformMatrix2x3dvEXT", -1, out this.afmb, false);
			supported &= this.llo<GlApiBinding.fjg>("glProgramUniformMatrix2x4dvEXT", -1, out this.afme, false);
			supported &= this.llo<GlApiBinding.fjj>("glProgramUniformMatrix3dvEXT", -1, out this.afmh, false);
			supported &= this.llo<GlApiBinding.fjm>("glProgramUniformMatrix3x2dvEXT", -1, out this.afmk, false);
			supported &= this.llo<GlApiBinding.fjp>("glProgramUniformMatrix3x4dvEXT", -1, out this.afmn, false);
			supported &= this.llo<GlApiBinding.fjs>("glProgramUniformMatrix4dvEXT", -1, out this.afmq, false);
			supported &= this.llo<GlApiBinding.fjv>("glProgramUniformMatrix4x2dvEXT", -1, out this.afmt, false);
			supported &= this.llo<GlApiBinding.fjy>("glProgramUniformMatrix4x3dvEXT", -1, out this.afmw, false);
			supported &= this.llo<GlApiBinding.fkd>("glPushClientAttribDefaultEXT", -1, out this.afnb, false);
			supported &= this.llo<GlApiBinding.fnm>("glTextureBufferEXT", -1, out this.afqk, false);
			supported &= this.llo<GlApiBinding.fno>("glTextureBufferRangeEXT", -1, out this.afqm, false);
			supported &= this.llo<GlApiBinding.fnp>("glTextureImage1DEXT", -1, out this.afqn, false);
			supported &= this.llo<GlApiBinding.fnq>("glTextureImage2DEXT", -1, out this.afqo, false);
			supported &= this.llo<GlApiBinding.fnr>("glTextureImage3DEXT", -1, out this.afqp, false);
			supported &= this.llo<GlApiBinding.fns>("glTexturePageCommitmentEXT", -1, out this.afqq, false);
			supported &= this.llo<GlApiBinding.fnv>("glTextureParameterfEXT", -1, out this.afqt, false);
			supported &= this.llo<GlApiBinding.fnx>("glTextureParameterfvEXT", -1, out this.afqv, false);
			supported &= this.llo<GlApiBinding.fnz>("glTextureParameteriEXT", -1, out this.afqx, false);
			supported &= this.llo<GlApiBinding.fob>("glTextureParameterIivEXT", -1, out this.afqz, false);
			supported &= this.llo<GlApiBinding.fod>("glTextureParameterIuivEXT", -1, out this.afrb, false);
			supported &= this.llo<GlApiBinding.fof>("glTextureParameterivEXT", -1, out this.afrd, false);
			supported &= this.llo<GlApiBinding.fog>("glTextureRenderbufferEXT", -1, out this.afre, false);
			// The 1D, 2D and 3D texture storage loads here drop their results, while the
			// multisample ones between them feed the flag. The EXT texture storage block later
			// loads afrg, afri and afrm again, also without folding in the result.
			this.llo<GlApiBinding.foi>("glTextureStorage1DEXT", -1, out this.afrg, false);
			this.llo<GlApiBinding.fok>("glTextureStorage2DEXT", -1, out this.afri, false);
			supported &= this.llo<GlApiBinding.fom>("glTextureStorage2DMultisampleEXT", -1, out this.afrk, false);
			this.llo<GlApiBinding.foo>("glTextureStorage3DEXT", -1, out this.afrm, false);
			supported &= this.llo<GlApiBinding.foq>("glTextureStorage3DMultisampleEXT", -1, out this.afro, false);
			supported &= this.llo<GlApiBinding.fot>("glTextureSubImage1DEXT", -1, out this.afrq, false);
			supported &= this.llo<GlApiBinding.fov>("glTextureSubImage2DEXT", -1, out this.afrs, false);
			supported &= this.llo<GlApiBinding.fox>("glTextureSubImage3DEXT", -1, out this.afru, false);
			supported &= this.llo<GlApiBinding.fsr>("glUnmapNamedBufferEXT", -1, out this.afvo, false);
			supported &= this.llo<GlApiBinding.ftc>("glVertexArrayBindVertexBufferEXT", -1, out this.afvz, false);
			supported &= this.llo<GlApiBinding.ftd>("glVertexArrayColorOffsetEXT", -1, out this.afwa, false);
			supported &= this.llo<GlApiBinding.fte>("glVertexArrayEdgeFlagOffsetEXT", -1, out this.afwb, false);
			supported &= this.llo<GlApiBinding.ftg>("glVertexArrayFogCoordOffsetEXT", -1, out this.afwd, false);
			supported &= this.llo<GlApiBinding.fth>("glVertexArrayIndexOffsetEXT", -1, out this.afwe, false);
			supported &= this.llo<GlApiBinding.fti>("glVertexArrayMultiTexCoordOffsetEXT", -1, out this.afwf, false);
			supported &= this.llo<GlApiBinding.ftj>("glVertexArrayNormalOffsetEXT", -1, out this.afwg, false);
			supported &= this.llo<GlApiBinding.ftk>("glVertexArraySecondaryColorOffsetEXT", -1, out this.afwh, false);
			supported &= this.llo<GlApiBinding.ftl>("glVertexArrayTexCoordOffsetEXT", -1, out this.afwi, false);
			supported &= this.llo<GlApiBinding.ftm>("glVertexArrayVertexAttribBindingEXT", -1, out this.afwj, false);
			supported &= this.llo<GlApiBinding.ftn>("glVertexArrayVertexAttribDivisorEXT", -1, out this.afwk, false);
			supported &= this.llo<GlApiBinding.fto>("glVertexArrayVertexAttribFormatEXT", -1, out this.afwl, false);
			supported &= this.llo<GlApiBinding.ftp>("glVertexArrayVertexAttribIFormatEXT", -1, out this.afwm, false);
			supported &= this.llo<GlApiBinding.ftq>("glVertexArrayVertexAttribIOffsetEXT", -1, out this.afwn, false);
			supported &= this.llo<GlApiBinding.ftr>("glVertexArrayVertexAttribLFormatEXT", -1, out this.afwo, false);
			supported &= this.llo<GlApiBinding.fts>("glVertexArrayVertexAttribLOffsetEXT", -1, out this.afwp, false);
			supported &= this.llo<GlApiBinding.ftt>("glVertexArrayVertexAttribOffsetEXT", -1, out this.afwq, false);
			supported &= this.llo<GlApiBinding.ftu>("glVertexArrayVertexBindingDivisorEXT", -1, out this.afwr, false);
			supported &= this.llo<GlApiBinding.ftx>("glVertexArrayVertexOffsetEXT", -1, out this.afwu, false);
			this.hasExtDirectStateAccess = supported;
		}
		// Only the first load feeds hasExtEglImageStorage. aepx receives the texture-object form,
		// but its result is dropped.
		if (this.HasExtension("GL_EXT_EGL_image_storage"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.emy>("glEGLImageTargetTexStorageEXT", -1, out this.aepw, false);
			this.llo<GlApiBinding.emz>("glEGLImageTargetTextureStorageEXT", -1, out this.aepx, false);
			this.hasExtEglImageStorage = supported;
		}
		// afir receives the EXT-suffixed name here with the same delegate type fft. It is written
		// again by the version 4.6 block when that runs.
		if (this.HasExtension("GL_EXT_polygon_offset_clamp"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fft>("glPolygonOffsetClampEXT", -1, out this.afir, false);
			this.hasExtPolygonOffsetClamp = supported;
		}
		// afnf is also the target of the same name in the mixed-samples block further down, so the
		// field is written twice when both extensions are reported.
		if (this.HasExtension("GL_EXT_raster_multisample"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fkh>("glRasterSamplesEXT", -1, out this.afnf, false);
			this.hasExtRasterMultisample = supported;
		}
		// The three fields here are loaded only in this block.
		if (this.HasExtension("GL_EXT_separate_shader_objects"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eea>("glActiveProgramEXT", -1, out this.aegy, false);
			supported &= this.llo<GlApiBinding.ejy>("glCreateShaderProgramEXT", -1, out this.aemw, false);
			supported &= this.llo<GlApiBinding.fsu>("glUseShaderProgramEXT", -1, out this.afvr, false);
			this.hasExtSeparateShaderObjects = supported;
		}
		this.hasExtShaderFramebufferFetch = this.HasExtension("GL_EXT_shader_framebuffer_fetch");
		// aeqx is loaded only here. The coherent variant on the line above has no entry point and
		// gets a plain flag.
		if (this.HasExtension("GL_EXT_shader_framebuffer_fetch_non_coherent"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.enz>("glFramebufferFetchBarrierEXT", -1, out this.aeqx, false);
			this.hasExtShaderFramebufferFetchNonCoherent = supported;
		}
		// These six texture format flags come straight from HasExtension.
		this.hasExtTextureCompressionS3tc = this.HasExtension("GL_EXT_texture_compression_s3tc");
		this.hasExtTextureFilterMinmax = this.HasExtension("GL_EXT_texture_filter_minmax");
		this.hasExtTextureSRGB = this.HasExtension("GL_EXT_texture_sRGB");
		this.hasExtTextureSRGBDecode = this.HasExtension("GL_EXT_texture_sRGB_decode");
		this.hasExtTextureSRGBR8 = this.HasExtension("GL_EXT_texture_sRGB_R8");
		this.hasExtTextureSRGBRg8 = this.HasExtension("GL_EXT_texture_sRGB_RG8");
		// Three folded loads and three dropped ones. All six target fields are shared: afpy, afpz
		// and afqb with the ARB texture storage and version 4.2 blocks, and afrg, afri and afrm
		// with the EXT direct state access block.
		if (this.HasExtension("GL_EXT_texture_storage"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fna>("glTexStorage1DEXT", -1, out this.afpy, false);
			supported &= this.llo<GlApiBinding.fnb>("glTexStorage2DEXT", -1, out this.afpz, false);
			supported &= this.llo<GlApiBinding.fnd>("glTexStorage3DEXT", -1, out this.afqb, false);
			this.llo<GlApiBinding.foi>("glTextureStorage1DEXT", -1, out this.afrg, false);
			this.llo<GlApiBinding.fok>("glTextureStorage2DEXT", -1, out this.afri, false);
			this.llo<GlApiBinding.foo>("glTextureStorage3DEXT", -1, out this.afrm, false);
			this.hasExtTextureStorage = supported;
		}
		// agbd is loaded only here.
		if (this.HasExtension("GL_EXT_window_rectangles"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fyg>("glWindowRectanglesEXT", -1, out this.agbd, false);
			this.hasExtWindowRectangles = supported;
		}
		this.hasIntelBlackholeRender = this.HasExtension("GL_INTEL_blackhole_render");
		this.hasIntelConservativeRasterization = this.HasExtension("GL_INTEL_conservative_rasterization");
		// aehb is loaded only here.
		if (this.HasExtension("GL_INTEL_framebuffer_CMAA"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eed>("glApplyFramebufferAttachmentCMAAINTEL", -1, out this.aehb, false);
			this.hasIntelFramebufferCmaa = supported;
		}
		// Ten performance-query entry points, all feeding hasIntelPerformanceQuery and loaded only
		// in this block.
		if (this.HasExtension("GL_INTEL_performance_query"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eeh>("glBeginPerfQueryINTEL", -1, out this.aehf, false);
			supported &= this.llo<GlApiBinding.ejr>("glCreatePerfQueryINTEL", -1, out this.aemp, false);
			supported &= this.llo<GlApiBinding.ekp>("glDeletePerfQueryINTEL", -1, out this.aenn, false);
			supported &= this.llo<GlApiBinding.enk>("glEndPerfQueryINTEL", -1, out this.aeqi, false);
			supported &= this.llo<GlApiBinding.eqf>("glGetFirstPerfQueryIdINTEL", -1, out this.aetd, false);
			supported &= this.llo<GlApiBinding.esm>("glGetNextPerfQueryIdINTEL", -1, out this.aevk, false);
			supported &= this.llo<GlApiBinding.etl>("glGetPerfCounterInfoINTEL", -1, out this.aewj, false);
			supported &= this.llo<GlApiBinding.ets>("glGetPerfQueryDataINTEL", -1, out this.aewq, false);
			supported &= this.llo<GlApiBinding.ett>("glGetPerfQueryIdByNameINTEL", -1, out this.aewr, false);
			supported &= this.llo<GlApiBinding.etu>("glGetPerfQueryInfoINTEL", -1, out this.aews, false);
			this.hasIntelPerformanceQuery = supported;
		}
		// aeih is loaded only here. The vendor-suffixed blend barrier in a later block fills aeii,
		// a separate field.
		if (this.HasExtension("GL_KHR_blend_equation_advanced"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efj>("glBlendBarrierKHR", -1, out this.aeih, false);
			this.hasKhrBlendEquationAdvanced = supported;
		}
		this.hasKhrBlendEquationAdvancedCoherent = this.HasExtension("GL_KHR_blend_equation_advanced_coherent");
		this.hasKhrContextFlushControl = this.HasExtension("GL_KHR_context_flush_control");
		// Ten loads. The first four target aene, aenf, aeng and aesz, already written by the ARB
		// debug output block. All ten are written again by the version 4.3 block. hasKhrDebug is
		// one of the flags GetMaxDebugMessageLength checks.
		if (this.HasExtension("GL_KHR_debug"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ekg>("glDebugMessageCallback", -1, out this.aene, false);
			supported &= this.llo<GlApiBinding.ekh>("glDebugMessageControl", -1, out this.aenf, false);
			supported &= this.llo<GlApiBinding.eki>("glDebugMessageInsert", -1, out this.aeng, false);
			supported &= this.llo<GlApiBinding.eqb>("glGetDebugMessageLog", -1, out this.aesz, false);
			supported &= this.llo<GlApiBinding.esz>("glGetObjectLabel", -1, out this.aevx, false);
			supported &= this.llo<GlApiBinding.etb>("glGetObjectPtrLabel", -1, out this.aevz, false);
			supported &= this.llo<GlApiBinding.fem>("glObjectLabel", -1, out this.afhk, false);
			supported &= this.llo<GlApiBinding.fen>("glObjectPtrLabel", -1, out this.afhl, false);
			supported &= this.llo<GlApiBinding.ffu>("glPopDebugGroup", -1, out this.afis, false);
			supported &= this.llo<GlApiBinding.fke>("glPushDebugGroup", -1, out this.afnc, false);
			this.hasKhrDebug = supported;
		}
		this.hasKhrNoError = this.HasExtension("GL_KHR_no_error");
		// afea, first filled from the ARB-suffixed name, receives the KHR-suffixed load here with
		// the same delegate type fbc.
		if (this.HasExtension("GL_KHR_parallel_shader_compile"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbc>("glMaxShaderCompilerThreadsKHR", -1, out this.afea, false);
			this.hasKhrParallelShaderCompile = supported;
		}
		// All five fields are loaded again under the same names by the version 4.5 block, which
		// runs later.
		if (this.HasExtension("GL_KHR_robustness"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqn>("glGetGraphicsResetStatus", -1, out this.aetl, false);
			supported &= this.llo<GlApiBinding.esr>("glGetnUniformfv", -1, out this.aevp, false);
			supported &= this.llo<GlApiBinding.esu>("glGetnUniformiv", -1, out this.aevs, false);
			supported &= this.llo<GlApiBinding.esx>("glGetnUniformuiv", -1, out this.aevv, false);
			supported &= this.llo<GlApiBinding.fkj>("glReadnPixels", -1, out this.afnh, false);
			this.hasKhrRobustness = supported;
		}
		this.hasKhrShaderSubgroup = this.HasExtension("GL_KHR_shader_subgroup");
		this.hasKhrTextureCompressionAstcHdr = this.HasExtension("GL_KHR_texture_compression_astc_hdr");
		this.hasKhrTextureCompressionAstcLdr = this.HasExtension("GL_KHR_texture_compression_astc_ldr");
		// afeh and afen are loaded only here; the count variants in the next block use their own
		// fields.
		if (this.HasExtension("GL_NV_bindless_multi_draw_indirect"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbj>("glMultiDrawArraysIndirectBindlessNV", -1, out this.afeh, false);
			supported &= this.llo<GlApiBinding.fbp>("glMultiDrawElementsIndirectBindlessNV", -1, out this.afen, false);
			this.hasNvBindlessMultiDrawIndirect = supported;
		}
		if (this.HasExtension("GL_NV_bindless_multi_draw_indirect_count"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbi>("glMultiDrawArraysIndirectBindlessCountNV", -1, out this.afeg, false);
			supported &= this.llo<GlApiBinding.fbo>("glMultiDrawElementsIndirectBindlessCountNV", -1, out this.afem, false);
			this.hasNvBindlessMultiDrawIndirectCount = supported;
		}
		// Thirteen loads whose fields are all separate from the ARB bindless texture block, so
		// each handle function exists in two independent fields that are guarded by two different
		// flags.
		if (this.HasExtension("GL_NV_bindless_texture"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqq>("glGetImageHandleNV", -1, out this.aeto, false);
			supported &= this.llo<GlApiBinding.evu>("glGetTextureHandleNV", -1, out this.aeys, false);
			supported &= this.llo<GlApiBinding.ewk>("glGetTextureSamplerHandleNV", -1, out this.aezi, false);
			supported &= this.llo<GlApiBinding.eyn>("glIsImageHandleResidentNV", -1, out this.afbl, false);
			supported &= this.llo<GlApiBinding.ezd>("glIsTextureHandleResidentNV", -1, out this.afcb, false);
			supported &= this.llo<GlApiBinding.ezo>("glMakeImageHandleNonResidentNV", -1, out this.afcm, false);
			supported &= this.llo<GlApiBinding.ezq>("glMakeImageHandleResidentNV", -1, out this.afco, false);
			supported &= this.llo<GlApiBinding.ezu>("glMakeTextureHandleNonResidentNV", -1, out this.afcs, false);
			supported &= this.llo<GlApiBinding.ezw>("glMakeTextureHandleResidentNV", -1, out this.afcu, false);
			supported &= this.llo<GlApiBinding.fiw>("glProgramUniformHandleui64NV", -1, out this.aflu, false);
			supported &= this.llo<GlApiBinding.fiy>("glProgramUniformHandleui64vNV", -1, out this.aflw, false);
			supported &= this.llo<GlApiBinding.frr>("glUniformHandleui64NV", -1, out this.afuo, false);
			supported &= this.llo<GlApiBinding.frt>("glUniformHandleui64vNV", -1, out this.afuq, false);
			this.hasNvBindlessTexture = supported;
		}
		// Two loads, aeii and aeis, loaded only here.
		if (this.HasExtension("GL_NV_blend_equation_advanced"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efk>("glBlendBarrierNV", -1, out this.aeii, false);
			supported &= this.llo<GlApiBinding.efu>("glBlendParameteriNV", -1, out this.aeis, false);
			this.hasNvBlendEquationAdvanced = supported;
		}
		this.hasNvBlendEquationAdvancedCoherent = this.HasExtension("GL_NV_blend_equation_advanced_coherent");
		this.hasNvBlendMinmaxFactor = this.HasExtension("GL_NV_blend_minmax_factor");
		// agay is loaded only here.
		if (this.HasExtension("GL_NV_clip_space_w_scaling"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fyb>("glViewportPositionWScaleNV", -1, out this.agay, false);
			this.hasNvClipSpaceWScaling = supported;
		}
		// Seventeen command-list entry points, loaded only here and all feeding hasNvCommandList.
		if (this.HasExtension("GL_NV_command_list"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ege>("glCallCommandListNV", -1, out this.aejc, false);
			supported &= this.llo<GlApiBinding.ehl>("glCommandListSegmentsNV", -1, out this.aekj, false);
			supported &= this.llo<GlApiBinding.ehm>("glCompileCommandListNV", -1, out this.aekk, false);
			supported &= this.llo<GlApiBinding.ejp>("glCreateCommandListsNV", -1, out this.aemn, false);
			supported &= this.llo<GlApiBinding.eka>("glCreateStatesNV", -1, out this.aemy, false);
			supported &= this.llo<GlApiBinding.ekk>("glDeleteCommandListsNV", -1, out this.aeni, false);
			supported &= this.llo<GlApiBinding.ekw>("glDeleteStatesNV", -1, out this.aenu, false);
			supported &= this.llo<GlApiBinding.emd>("glDrawCommandsAddressNV", -1, out this.aepb, false);
			supported &= this.llo<GlApiBinding.eme>("glDrawCommandsNV", -1, out this.aepc, false);
			supported &= this.llo<GlApiBinding.emf>("glDrawCommandsStatesAddressNV", -1, out this.aepd, false);
			supported &= this.llo<GlApiBinding.emg>("glDrawCommandsStatesNV", -1, out this.aepe, false);
			supported &= this.llo<GlApiBinding.epu>("glGetCommandHeaderNV", -1, out this.aess, false);
			supported &= this.llo<GlApiBinding.evg>("glGetStageIndexNV", -1, out this.aeye, false);
			supported &= this.llo<GlApiBinding.eyi>("glIsCommandListNV", -1, out this.afbg, false);
			supported &= this.llo<GlApiBinding.eyz>("glIsStateNV", -1, out this.afbx, false);
			supported &= this.llo<GlApiBinding.ezj>("glListDrawCommandsStatesClientNV", -1, out this.afch, false);
			supported &= this.llo<GlApiBinding.flt>("glStateCaptureNV", -1, out this.afor, false);
			this.hasNvCommandList = supported;
		}
		// The conservative rasterization entry points in this and the next blocks each fill one
		// field loaded nowhere else. The pre-snap flag between them comes straight from
		// HasExtension.
		if (this.HasExtension("GL_NV_conservative_raster"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fmi>("glSubpixelPrecisionBiasNV", -1, out this.afpg, false);
			this.hasNvConservativeRaster = supported;
		}
		if (this.HasExtension("GL_NV_conservative_raster_dilate"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eik>("glConservativeRasterParameterfNV", -1, out this.aeli, false);
			this.hasNvConservativeRasterDilate = supported;
		}
		this.hasNvConservativeRasterPreSnap = this.HasExtension("GL_NV_conservative_raster_pre_snap");
		if (this.HasExtension("GL_NV_conservative_raster_pre_snap_triangles"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eil>("glConservativeRasterParameteriNV", -1, out this.aelj, false);
			this.hasNvConservativeRasterPreSnapTriangles = supported;
		}
		// Three double-precision depth entry points, loaded only here.
		if (this.HasExtension("GL_NV_depth_buffer_float"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.egs>("glClearDepthdNV", -1, out this.aejq, false);
			supported &= this.llo<GlApiBinding.elb>("glDepthBoundsdNV", -1, out this.aenz, false);
			supported &= this.llo<GlApiBinding.elh>("glDepthRangedNV", -1, out this.aeof, false);
			this.hasNvDepthBufferFloat = supported;
		}
		// Five interop entry points, loaded only here and all feeding hasNvDrawVulkanImage.
		if (this.HasExtension("GL_NV_draw_vulkan_image"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.emw>("glDrawVkImageNV", -1, out this.aepu, false);
			supported &= this.llo<GlApiBinding.ext>("glGetVkProcAddrNV", -1, out this.afar, false);
			supported &= this.llo<GlApiBinding.flq>("glSignalVkFenceNV", -1, out this.afoo, false);
			supported &= this.llo<GlApiBinding.flr>("glSignalVkSemaphoreNV", -1, out this.afop, false);
			supported &= this.llo<GlApiBinding.fye>("glWaitVkSemaphoreNV", -1, out this.agbb, false);
			this.hasNvDrawVulkanImage = supported;
		}
		this.hasNvFillRectangle = this.HasExtension("GL_NV_fill_rectangle");
		if (this.HasExtension("GL_NV_fragment_coverage_to_color"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.enw>("glFragmentCoverageColorNV", -1, out this.aequ, false);
			this.hasNvFragmentCoverageToColor = supported;
		}
		// Four loads. The last reuses the name, delegate type and field of the EXT raster
		// multisample block, so afnf is written again here when this extension is reported.
		if (this.HasExtension("GL_NV_framebuffer_mixed_samples"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eji>("glCoverageModulationNV", -1, out this.aemg, false);
			supported &= this.llo<GlApiBinding.ejj>("glCoverageModulationTableNV", -1, out this.aemh, false);
			supported &= this.llo<GlApiBinding.eqa>("glGetCoverageModulationTableNV", -1, out this.aesy, false);
			supported &= this.llo<GlApiBinding.fkh>("glRasterSamplesEXT", -1, out this.afnf, false);
			this.hasNvFramebufferMixedSamples = supported;
		}
		if (this.HasExtension("GL_NV_framebuffer_multisample_coverage"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fkp>("glRenderbufferStorageMultisampleCoverageNV", -1, out this.afnn, false);
			this.hasNvFramebufferMultisampleCoverage = supported;
		}
		// Only the first load and the sixteen Uniform loads feed the flag. The sixteen
		// ProgramUniform loads between them have their results dropped, so hasNvGpuShader5 says
		// nothing about those sixteen fields.
		if (this.HasExtension("GL_NV_gpu_shader5"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.ewu>("glGetUniformi64vNV", -1, out this.aezs, false);
			this.llo<GlApiBinding.fgj>("glProgramUniform1i64NV", -1, out this.afjh, false);
			this.llo<GlApiBinding.fgl>("glProgramUniform1i64vNV", -1, out this.afjj, false);
			this.llo<GlApiBinding.fgp>("glProgramUniform1ui64NV", -1, out this.afjn, false);
			this.llo<GlApiBinding.fgr>("glProgramUniform1ui64vNV", -1, out this.afjp, false);
			this.llo<GlApiBinding.fhb>("glProgramUniform2i64NV", -1, out this.afjz, false);
			this.llo<GlApiBinding.fhd>("glProgramUniform2i64vNV", -1, out this.afkb, false);
			this.llo<GlApiBinding.fhh>("glProgramUniform2ui64NV", -1, out this.afkf, false);
			this.llo<GlApiBinding.fhj>("glProgramUniform2ui64vNV", -1, out this.afkh, false);
			this.llo<GlApiBinding.fht>("glProgramUniform3i64NV", -1, out this.afkr, false);
			this.llo<GlApiBinding.fhv>("glProgramUniform3i64vNV", -1, out this.afkt, false);
			this.llo<GlApiBinding.fhz>("glProgramUniform3ui64NV", -1, out this.afkx, false);
			this.llo<GlApiBinding.fib>("glProgramUniform3ui64vNV", -1, out this.afkz, false);
			this.llo<GlApiBinding.fil>("glProgramUniform4i64NV", -1, out this.aflj, false);
			this.llo<GlApiBinding.fin>("glProgramUniform4i64vNV", -1, out this.afll, false);
			this.llo<GlApiBinding.fir>("glProgramUniform4ui64NV", -1, out this.aflp, false);
			this.llo<GlApiBinding.fit>("glProgramUniform4ui64vNV", -1, out this.aflr, false);
			supported &= this.llo<GlApiBinding.fpj>("glUniform1i64NV", -1, out this.afsg, false);
			supported &= this.llo<GlApiBinding.fpl>("glUniform1i64vNV", -1, out this.afsi, false);
			supported &= this.llo<GlApiBinding.fpp>("glUniform1ui64NV", -1, out this.afsm, false);
			supported &= this.llo<GlApiBinding.fpr>("glUniform1ui64vNV", -1, out this.afso, false);
			supported &= this.llo<GlApiBinding.fpz>("glUniform2i64NV", -1, out this.afsw, false);
			supported &= this.llo<GlApiBinding.fqb>("glUniform2i64vNV", -1, out this.afsy, false);
			supported &= this.llo<GlApiBinding.fqf>("glUniform2ui64NV", -1, out this.aftc, false);
			supported &= this.llo<GlApiBinding.fqh>("glUniform2ui64vNV", -1, out this.afte, false);
			supported &= this.llo<GlApiBinding.fqp>("glUniform3i64NV", -1, out this.aftm, false);
			supported &= this.llo<GlApiBinding.fqr>("glUniform3i64vNV", -1, out this.afto, false);
			supported &= this.llo<GlApiBinding.fqv>("glUniform3ui64NV", -1, out this.afts, false);
			supported &= this.llo<GlApiBinding.fqx>("glUniform3ui64vNV", -1, out this.aftu, false);
			supported &= this.llo<GlApiBinding.frf>("glUniform4i64NV", -1, out this.afuc, false);
			supported &= this.llo<GlApiBinding.frh>("glUniform4i64vNV", -1, out this.afue, false);
			supported &= this.llo<GlApiBinding.frl>("glUniform4ui64NV", -1, out this.afui, false);
			supported &= this.llo<GlApiBinding.frn>("glUniform4ui64vNV", -1, out this.afuk, false);
			this.hasNvGpuShader5 = supported;
		}
		// aetx is loaded only here.
		if (this.HasExtension("GL_NV_internalformat_sample_query"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eqz>("glGetInternalformatSampleivNV", -1, out this.aetx, false);
			this.hasNvInternalformatSampleQuery = supported;
		}
		// Six loads, four of them feeding the flag. The named-buffer and texture-object attach
		// variants have their results dropped.
		if (this.HasExtension("GL_NV_memory_attachment"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efy>("glBufferAttachMemoryNV", -1, out this.aeiw, false);
			supported &= this.llo<GlApiBinding.era>("glGetMemoryObjectDetachedResourcesuivNV", -1, out this.aety, false);
			this.llo<GlApiBinding.fcs>("glNamedBufferAttachMemoryNV", -1, out this.affq, false);
			supported &= this.llo<GlApiBinding.fkq>("glResetMemoryObjectParameterNV", -1, out this.afno, false);
			supported &= this.llo<GlApiBinding.fmj>("glTexAttachMemoryNV", -1, out this.afph, false);
			this.llo<GlApiBinding.fni>("glTextureAttachMemoryNV", -1, out this.afqg, false);
			this.hasNvMemoryAttachment = supported;
		}
		// Four loads, two feeding the flag. The named-buffer and texture-object commitment
		// variants have their results dropped.
		if (this.HasExtension("GL_NV_memory_object_sparse"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.egb>("glBufferPageCommitmentMemNV", -1, out this.aeiz, false);
			this.llo<GlApiBinding.fcx>("glNamedBufferPageCommitmentMemNV", -1, out this.affv, false);
			supported &= this.llo<GlApiBinding.fmt>("glTexPageCommitmentMemNV", -1, out this.afpr, false);
			this.llo<GlApiBinding.fnt>("glTexturePageCommitmentMemNV", -1, out this.afqr, false);
			this.hasNvMemoryObjectSparse = supported;
		}
		// Four mesh-task entry points, loaded only here.
		if (this.HasExtension("GL_NV_mesh_shader"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.emo>("glDrawMeshTasksIndirectNV", -1, out this.aepm, false);
			supported &= this.llo<GlApiBinding.emp>("glDrawMeshTasksNV", -1, out this.aepn, false);
			supported &= this.llo<GlApiBinding.fbr>("glMultiDrawMeshTasksIndirectCountNV", -1, out this.afep, false);
			supported &= this.llo<GlApiBinding.fbs>("glMultiDrawMeshTasksIndirectNV", -1, out this.afeq, false);
			this.hasNvMeshShader = supported;
		}
		// Seventy-six loads, all feeding hasNvPathRendering. They include the nineteen EXT matrix
		// entry points also loaded by the EXT direct state access block, and this block's loads
		// run later.
		if (this.HasExtension("GL_NV_path_rendering"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eiu>("glCopyPathNV", -1, out this.aels, false);
			supported &= this.llo<GlApiBinding.ejk>("glCoverFillPathInstancedNV", -1, out this.aemi, false);
			supported &= this.llo<GlApiBinding.ejl>("glCoverFillPathNV", -1, out this.aemj, false);
			supported &= this.llo<GlApiBinding.ejm>("glCoverStrokePathInstancedNV", -1, out this.aemk, false);
			supported &= this.llo<GlApiBinding.ejn>("glCoverStrokePathNV", -1, out this.aeml, false);
			supported &= this.llo<GlApiBinding.ekn>("glDeletePathsNV", -1, out this.aenl, false);
			supported &= this.llo<GlApiBinding.eos>("glGenPathsNV", -1, out this.aerq, false);
			supported &= this.llo<GlApiBinding.etc>("glGetPathCommandsNV", -1, out this.aewa, false);
			supported &= this.llo<GlApiBinding.etd>("glGetPathCoordsNV", -1, out this.aewb, false);
			supported &= this.llo<GlApiBinding.ete>("glGetPathDashArrayNV", -1, out this.aewc, false);
			supported &= this.llo<GlApiBinding.etf>("glGetPathLengthNV", -1, out this.aewd, false);
			supported &= this.llo<GlApiBinding.etg>("glGetPathMetricRangeNV", -1, out this.aewe, false);
			supported &= this.llo<GlApiBinding.eth>("glGetPathMetricsNV", -1, out this.aewf, false);
			supported &= this.llo<GlApiBinding.eti>("glGetPathParameterfvNV", -1, out this.aewg, false);
			supported &= this.llo<GlApiBinding.etj>("glGetPathParameterivNV", -1, out this.aewh, false);
			supported &= this.llo<GlApiBinding.etk>("glGetPathSpacingNV", -1, out this.aewi, false);
			supported &= this.llo<GlApiBinding.eue>("glGetProgramResourcefvNV", -1, out this.aexc, false);
			supported &= this.llo<GlApiBinding.exx>("glInterpolatePathsNV", -1, out this.afav, false);
			supported &= this.llo<GlApiBinding.eyq>("glIsPathNV", -1, out this.afbo, false);
			supported &= this.llo<GlApiBinding.eyr>("glIsPointInFillPathNV", -1, out this.afbp, false);
			supported &= this.llo<GlApiBinding.eys>("glIsPointInStrokePathNV", -1, out this.afbq, false);
			supported &= this.llo<GlApiBinding.fad>("glMatrixFrustumEXT", -1, out this.afdb, false);
			supported &= this.llo<GlApiBinding.fae>("glMatrixLoad3x2fNV", -1, out this.afdc, false);
			supported &= this.llo<GlApiBinding.faf>("glMatrixLoad3x3fNV", -1, out this.afdd, false);
			supported &= this.llo<GlApiBinding.fag>("glMatrixLoaddEXT", -1, out this.afde, false);
			supported &= this.llo<GlApiBinding.fah>("glMatrixLoadfEXT", -1, out this.afdf, false);
			supported &= this.llo<GlApiBinding.fai>("glMatrixLoadIdentityEXT", -1, out this.afdg, false);
			supported &= this.llo<GlApiBinding.faj>("glMatrixLoadTranspose3x3fNV", -1, out this.afdh, false);
			supported &= this.llo<GlApiBinding.fak>("glMatrixLoadTransposedEXT", -1, out this.afdi, false);
			supported &= this.llo<GlApiBinding.fal>("glMatrixLoadTransposefEXT", -1, out this.afdj, false);
			supported &= this.llo<GlApiBinding.fam>("glMatrixMult3x2fNV", -1, out this.afdk, false);
			supported &= this.llo<GlApiBinding.fan>("glMatrixMult3x3fNV", -1, out this.afdl, false);
			supported &= this.llo<GlApiBinding.fao>("glMatrixMultdEXT", -1, out this.afdm, false);
			supported &= this.llo<GlApiBinding.fap>("glMatrixMultfEXT", -1, out this.afdn, false);
			supported &= this.llo<GlApiBinding.faq>("glMatrixMultTranspose3x3fNV", -1, out this.afdo, false);
			supported &= this.llo<GlApiBinding.far>("glMatrixMultTransposedEXT", -1, out this.afdp, false);
			supported &= this.llo<GlApiBinding.fas>("glMatrixMultTransposefEXT", -1, out this.afdq, false);
			supported &= this.llo<GlApiBinding.fat>("glMatrixOrthoEXT", -1, out this.afdr, false);
			supported &= this.llo<GlApiBinding.fau>("glMatrixPopEXT", -1, out this.afds, false);
			supported &= this.llo<GlApiBinding.fav>("glMatrixPushEXT", -1, out this.afdt, false);
			supported &= this.llo<GlApiBinding.faw>("glMatrixRotatedEXT", -1, out this.afdu, false);
			supported &= this.llo<GlApiBinding.fax>("glMatrixRotatefEXT", -1, out this.afdv, false);
			supported &= this.llo<GlApiBinding.fay>("glMatrixScaledEXT", -1, out this.afdw, false);
			supported &= this.llo<GlApiBinding.faz>("glMatrixScalefEXT", -1, out this.afdx, false);
			supported &= this.llo<GlApiBinding.fba>("glMatrixTranslatedEXT", -1, out this.afdy, false);
			supported &= this.llo<GlApiBinding.fbb>("glMatrixTranslatefEXT", -1, out this.afdz, false);
			supported &= this.llo<GlApiBinding.feq>("glPathCommandsNV", -1, out this.afho, false);
			supported &= this.llo<GlApiBinding.fer>("glPathCoordsNV", -1, out this.afhp, false);
			supported &= this.llo<GlApiBinding.fes>("glPathCoverDepthFuncNV", -1, out this.afhq, false);
			supported &= this.llo<GlApiBinding.fet>("glPathDashArrayNV", -1, out this.afhr, false);
			supported &= this.llo<GlApiBinding.feu>("glPathGlyphIndexArrayNV", -1, out this.afhs, false);
			supported &= this.llo<GlApiBinding.fev>("glPathGlyphIndexRangeNV", -1, out this.afht, false);
			supported &= this.llo<GlApiBinding.few>("glPathGlyphRangeNV", -1, out this.afhu, false);
			supported &= this.llo<GlApiBinding.fex>("glPathGlyphsNV", -1, out this.afhv, false);
			supported &= this.llo<GlApiBinding.fey>("glPathMemoryGlyphIndexArrayNV", -1, out this.afhw, false);
			supported &= this.llo<GlApiBinding.fez>("glPathParameterfNV", -1, out this.afhx, false);
			supported &= this.llo<GlApiBinding.ffa>("glPathParameterfvNV", -1, out this.afhy, false);
			supported &= this.llo<GlApiBinding.ffb>("glPathParameteriNV", -1, out this.afhz, false);
			supported &= this.llo<GlApiBinding.ffc>("glPathParameterivNV", -1, out this.afia, false);
			supported &= this.llo<GlApiBinding.ffd>("glPathStencilDepthOffsetNV", -1, out this.afib, false);
			supported &= this.llo<GlApiBinding.ffe>("glPathStencilFuncNV", -1, out this.afic, false);
			supported &= this.llo<GlApiBinding.fff>("glPathStringNV", -1, out this.afid, false);
			supported &= this.llo<GlApiBinding.ffg>("glPathSubCommandsNV", -1, out this.afie, false);
			supported &= this.llo<GlApiBinding.ffh>("glPathSubCoordsNV", -1, out this.afif, false);
			supported &= this.llo<GlApiBinding.ffl>("glPointAlongPathNV", -1, out this.afij, false);
			supported &= this.llo<GlApiBinding.fga>("glProgramPathFragmentInputGenNV", -1, out this.afiy, false);
			supported &= this.llo<GlApiBinding.flu>("glStencilFillPathInstancedNV", -1, out this.afos, false);
			supported &= this.llo<GlApiBinding.flv>("glStencilFillPathNV", -1, out this.afot, false);
			supported &= this.llo<GlApiBinding.fmc>("glStencilStrokePathInstancedNV", -1, out this.afpa, false);
			supported &= this.llo<GlApiBinding.fmd>("glStencilStrokePathNV", -1, out this.afpb, false);
			supported &= this.llo<GlApiBinding.fme>("glStencilThenCoverFillPathInstancedNV", -1, out this.afpc, false);
			supported &= this.llo<GlApiBinding.fmf>("glStencilThenCoverFillPathNV", -1, out this.afpd, false);
			supported &= this.llo<GlApiBinding.fmg>("glStencilThenCoverStrokePathInstancedNV", -1, out this.afpe, false);
			supported &= this.llo<GlApiBinding.fmh>("glStencilThenCoverStrokePathNV", -1, out this.afpf, false);
			supported &= this.llo<GlApiBinding.fpc>("glTransformPathNV", -1, out this.afrz, false);
			supported &= this.llo<GlApiBinding.fyf>("glWeightPathsNV", -1, out this.agbc, false);
			this.hasNvPathRendering = supported;
		}
		// These three flags come straight from HasExtension.
		this.hasNvPathRenderingSharedEdge = this.HasExtension("GL_NV_path_rendering_shared_edge");
		this.hasNvPrimitiveShadingRate = this.HasExtension("GL_NV_primitive_shading_rate");
		this.hasNvRepresentativeFragmentTest = this.HasExtension("GL_NV_representative_fragment_test");
		// Three loads, loaded only here.
		if (this.HasExtension("GL_NV_sample_locations"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eoe>("glFramebufferSampleLocationsfvNV", -1, out this.aerc, false);
			supported &= this.llo<GlApiBinding.fdj>("glNamedFramebufferSampleLocationsfvNV", -1, out this.afgh, false);
			supported &= this.llo<GlApiBinding.fkr>("glResolveDepthValuesNV", -1, out this.afnp, false);
			this.hasNvSampleLocations = supported;
		}
		// Two loads, loaded only here.
		if (this.HasExtension("GL_NV_scissor_exclusive"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fld>("glScissorExclusiveArrayvNV", -1, out this.afob, false);
			supported &= this.llo<GlApiBinding.fle>("glScissorExclusiveNV", -1, out this.afoc, false);
			this.hasNvScissorExclusive = supported;
		}
		// Fourteen residency and 64-bit address entry points, loaded only here.
		if (this.HasExtension("GL_NV_shader_buffer_load"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.epr>("glGetBufferParameterui64vNV", -1, out this.aesp, false);
			supported &= this.llo<GlApiBinding.eqv>("glGetIntegerui64vNV", -1, out this.aett, false);
			supported &= this.llo<GlApiBinding.err>("glGetNamedBufferParameterui64vNV", -1, out this.aeup, false);
			supported &= this.llo<GlApiBinding.exa>("glGetUniformui64vNV", -1, out this.aezy, false);
			supported &= this.llo<GlApiBinding.eyh>("glIsBufferResidentNV", -1, out this.afbf, false);
			supported &= this.llo<GlApiBinding.eyo>("glIsNamedBufferResidentNV", -1, out this.afbm, false);
			supported &= this.llo<GlApiBinding.ezl>("glMakeBufferNonResidentNV", -1, out this.afcj, false);
			supported &= this.llo<GlApiBinding.ezm>("glMakeBufferResidentNV", -1, out this.afck, false);
			supported &= this.llo<GlApiBinding.ezr>("glMakeNamedBufferNonResidentNV", -1, out this.afcp, false);
			supported &= this.llo<GlApiBinding.ezs>("glMakeNamedBufferResidentNV", -1, out this.afcq, false);
			supported &= this.llo<GlApiBinding.fka>("glProgramUniformui64NV", -1, out this.afmy, false);
			supported &= this.llo<GlApiBinding.fkb>("glProgramUniformui64vNV", -1, out this.afmz, false);
			supported &= this.llo<GlApiBinding.fsn>("glUniformui64NV", -1, out this.afvk, false);
			supported &= this.llo<GlApiBinding.fso>("glUniformui64vNV", -1, out this.afvl, false);
			this.hasNvShaderBufferLoad = supported;
		}
		this.hasNvShaderBufferStore = this.HasExtension("GL_NV_shader_buffer_store");
		this.hasNvShaderSubgroupPartitioned = this.HasExtension("GL_NV_shader_subgroup_partitioned");
		this.hasNvShaderThreadGroup = this.HasExtension("GL_NV_shader_thread_group");
		// Seven loads, loaded only here.
		if (this.HasExtension("GL_NV_shading_rate_image"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efb>("glBindShadingRateImageNV", -1, out this.aehz, false);
			supported &= this.llo<GlApiBinding.eve>("glGetShadingRateImagePaletteNV", -1, out this.aeyc, false);
			supported &= this.llo<GlApiBinding.evf>("glGetShadingRateSampleLocationivNV", -1, out this.aeyd, false);
			supported &= this.llo<GlApiBinding.flm>("glShadingRateImageBarrierNV", -1, out this.afok, false);
			supported &= this.llo<GlApiBinding.fln>("glShadingRateImagePaletteNV", -1, out this.afol, false);
			supported &= this.llo<GlApiBinding.flo>("glShadingRateSampleOrderCustomNV", -1, out this.afom, false);
			supported &= this.llo<GlApiBinding.flp>("glShadingRateSampleOrderNV", -1, out this.afon, false);
			this.hasNvShadingRateImage = supported;
		}
		// afqi is loaded only here and is separate from afqh, which the ARB texture barrier and
		// version 4.5 blocks fill.
		if (this.HasExtension("GL_NV_texture_barrier"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fnk>("glTextureBarrierNV", -1, out this.afqi, false);
			this.hasNvTextureBarrier = supported;
		}
		this.hasNvUniformBufferUnifiedMemory = this.HasExtension("GL_NV_uniform_buffer_unified_memory");
		// Nineteen 64-bit integer attribute entry points, loaded only here and all feeding
		// hasNvVertexAttribInteger64bit.
		if (this.HasExtension("GL_NV_vertex_attrib_integer_64bit"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.exp>("glGetVertexAttribLi64vNV", -1, out this.afan, false);
			supported &= this.llo<GlApiBinding.exr>("glGetVertexAttribLui64vNV", -1, out this.afap, false);
			supported &= this.llo<GlApiBinding.fwl>("glVertexAttribL1i64NV", -1, out this.afzi, false);
			supported &= this.llo<GlApiBinding.fwm>("glVertexAttribL1i64vNV", -1, out this.afzj, false);
			supported &= this.llo<GlApiBinding.fwo>("glVertexAttribL1ui64NV", -1, out this.afzl, false);
			supported &= this.llo<GlApiBinding.fwq>("glVertexAttribL1ui64vNV", -1, out this.afzn, false);
			supported &= this.llo<GlApiBinding.fwt>("glVertexAttribL2i64NV", -1, out this.afzq, false);
			supported &= this.llo<GlApiBinding.fwu>("glVertexAttribL2i64vNV", -1, out this.afzr, false);
			supported &= this.llo<GlApiBinding.fwv>("glVertexAttribL2ui64NV", -1, out this.afzs, false);
			supported &= this.llo<GlApiBinding.fww>("glVertexAttribL2ui64vNV", -1, out this.afzt, false);
			supported &= this.llo<GlApiBinding.fwz>("glVertexAttribL3i64NV", -1, out this.afzw, false);
			supported &= this.llo<GlApiBinding.fxa>("glVertexAttribL3i64vNV", -1, out this.afzx, false);
			supported &= this.llo<GlApiBinding.fxb>("glVertexAttribL3ui64NV", -1, out this.afzy, false);
			supported &= this.llo<GlApiBinding.fxc>("glVertexAttribL3ui64vNV", -1, out this.afzz, false);
			supported &= this.llo<GlApiBinding.fxf>("glVertexAttribL4i64NV", -1, out this.agac, false);
			supported &= this.llo<GlApiBinding.fxg>("glVertexAttribL4i64vNV", -1, out this.agad, false);
			supported &= this.llo<GlApiBinding.fxh>("glVertexAttribL4ui64NV", -1, out this.agae, false);
			supported &= this.llo<GlApiBinding.fxi>("glVertexAttribL4ui64vNV", -1, out this.agaf, false);
			supported &= this.llo<GlApiBinding.fxk>("glVertexAttribLFormatNV", -1, out this.agah, false);
			this.hasNvVertexAttribInteger64bit = supported;
		}
		// Twelve format and address entry points, loaded only here.
		if (this.HasExtension("GL_NV_vertex_buffer_unified_memory"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efx>("glBufferAddressRangeNV", -1, out this.aeiv, false);
			supported &= this.llo<GlApiBinding.ehi>("glColorFormatNV", -1, out this.aekg, false);
			supported &= this.llo<GlApiBinding.emx>("glEdgeFlagFormatNV", -1, out this.aepv, false);
			supported &= this.llo<GlApiBinding.env>("glFogCoordFormatNV", -1, out this.aeqt, false);
			supported &= this.llo<GlApiBinding.equ>("glGetIntegerui64i_vNV", -1, out this.aets, false);
			supported &= this.llo<GlApiBinding.exv>("glIndexFormatNV", -1, out this.afat, false);
			supported &= this.llo<GlApiBinding.fel>("glNormalFormatNV", -1, out this.afhj, false);
			supported &= this.llo<GlApiBinding.flh>("glSecondaryColorFormatNV", -1, out this.afof, false);
			supported &= this.llo<GlApiBinding.fmm>("glTexCoordFormatNV", -1, out this.afpk, false);
			supported &= this.llo<GlApiBinding.fvl>("glVertexAttribFormatNV", -1, out this.afyi, false);
			supported &= this.llo<GlApiBinding.fwh>("glVertexAttribIFormatNV", -1, out this.afze, false);
			supported &= this.llo<GlApiBinding.fxw>("glVertexFormatNV", -1, out this.agat, false);
			this.hasNvVertexBufferUnifiedMemory = supported;
		}
		// agaz is loaded only here.
		if (this.HasExtension("GL_NV_viewport_swizzle"))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fyc>("glViewportSwizzleNV", -1, out this.agaz, false);
			this.hasNvViewportSwizzle = supported;
		}
		// Version blocks run after every extension block and test the context version instead of a
		// name. Each test is separate, so a context that passes the 4.6 test runs all five blocks
		// in turn. All twelve loads here feed hasVersion42. Each field was already a target of an
		// extension block above, and these loads under the core names are the last writes to those
		// fields.
		if (this.IsVersionAtLeast(4, 2))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eeu>("glBindImageTexture", -1, out this.aehs, false);
			supported &= this.llo<GlApiBinding.ema>("glDrawArraysInstancedBaseInstance", -1, out this.aeoy, false);
			supported &= this.llo<GlApiBinding.eml>("glDrawElementsInstancedBaseInstance", -1, out this.aepj, false);
			supported &= this.llo<GlApiBinding.emn>("glDrawElementsInstancedBaseVertexBaseInstance", -1, out this.aepl, false);
			supported &= this.llo<GlApiBinding.emt>("glDrawTransformFeedbackInstanced", -1, out this.aepr, false);
			supported &= this.llo<GlApiBinding.emv>("glDrawTransformFeedbackStreamInstanced", -1, out this.aept, false);
			supported &= this.llo<GlApiBinding.epb>("glGetActiveAtomicCounterBufferiv", -1, out this.aerz, false);
			supported &= this.llo<GlApiBinding.eqy>("glGetInternalformativ", -1, out this.aetw, false);
			supported &= this.llo<GlApiBinding.fbd>("glMemoryBarrier", -1, out this.afeb, false);
			supported &= this.llo<GlApiBinding.fna>("glTexStorage1D", -1, out this.afpy, false);
			supported &= this.llo<GlApiBinding.fnb>("glTexStorage2D", -1, out this.afpz, false);
			supported &= this.llo<GlApiBinding.fnd>("glTexStorage3D", -1, out this.afqb, false);
			this.hasVersion42 = supported;
		}
		// Forty-four loads, forty-three feeding hasVersion43; the internalformat query on the
		// glGetInternalformati64v line is dropped. This block writes the debug fields last,
		// including aesz, which InvokeBufferCall calls. hasVersion43 is one of the flags
		// GetMaxDebugMessageLength checks. aewv, for glGetPointerv, is loaded only here.
		if (this.IsVersionAtLeast(4, 3))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efh>("glBindVertexBuffer", -1, out this.aeif, false);
			supported &= this.llo<GlApiBinding.egk>("glClearBufferData", -1, out this.aeji, false);
			supported &= this.llo<GlApiBinding.ego>("glClearBufferSubData", -1, out this.aejm, false);
			supported &= this.llo<GlApiBinding.ein>("glCopyImageSubData", -1, out this.aell, false);
			supported &= this.llo<GlApiBinding.ekg>("glDebugMessageCallback", -1, out this.aene, false);
			supported &= this.llo<GlApiBinding.ekh>("glDebugMessageControl", -1, out this.aenf, false);
			supported &= this.llo<GlApiBinding.eki>("glDebugMessageInsert", -1, out this.aeng, false);
			supported &= this.llo<GlApiBinding.elu>("glDispatchCompute", -1, out this.aeos, false);
			supported &= this.llo<GlApiBinding.elw>("glDispatchComputeIndirect", -1, out this.aeou, false);
			supported &= this.llo<GlApiBinding.eoa>("glFramebufferParameteri", -1, out this.aeqy, false);
			supported &= this.llo<GlApiBinding.eqb>("glGetDebugMessageLog", -1, out this.aesz, false);
			supported &= this.llo<GlApiBinding.eql>("glGetFramebufferParameteriv", -1, out this.aetj, false);
			this.llo<GlApiBinding.eqx>("glGetInternalformati64v", -1, out this.aetv, false);
			supported &= this.llo<GlApiBinding.esz>("glGetObjectLabel", -1, out this.aevx, false);
			supported &= this.llo<GlApiBinding.etb>("glGetObjectPtrLabel", -1, out this.aevz, false);
			supported &= this.llo<GlApiBinding.etx>("glGetPointerv", -1, out this.aewv, false);
			supported &= this.llo<GlApiBinding.eua>("glGetProgramInterfaceiv", -1, out this.aewy, false);
			supported &= this.llo<GlApiBinding.euf>("glGetProgramResourceIndex", -1, out this.aexd, false);
			supported &= this.llo<GlApiBinding.eug>("glGetProgramResourceiv", -1, out this.aexe, false);
			supported &= this.llo<GlApiBinding.euh>("glGetProgramResourceLocation", -1, out this.aexf, false);
			supported &= this.llo<GlApiBinding.eui>("glGetProgramResourceLocationIndex", -1, out this.aexg, false);
			supported &= this.llo<GlApiBinding.euj>("glGetProgramResourceName", -1, out this.aexh, false);
			supported &= this.llo<GlApiBinding.exy>("glInvalidateBufferData", -1, out this.afaw, false);
			supported &= this.llo<GlApiBinding.exz>("glInvalidateBufferSubData", -1, out this.afax, false);
			supported &= this.llo<GlApiBinding.eya>("glInvalidateFramebuffer", -1, out this.afay, false);
			supported &= this.llo<GlApiBinding.eyd>("glInvalidateSubFramebuffer", -1, out this.afbb, false);
			supported &= this.llo<GlApiBinding.eye>("glInvalidateTexImage", -1, out this.afbc, false);
			supported &= this.llo<GlApiBinding.eyf>("glInvalidateTexSubImage", -1, out this.afbd, false);
			supported &= this.llo<GlApiBinding.fbh>("glMultiDrawArraysIndirect", -1, out this.afef, false);
			supported &= this.llo<GlApiBinding.fbn>("glMultiDrawElementsIndirect", -1, out this.afel, false);
			supported &= this.llo<GlApiBinding.fem>("glObjectLabel", -1, out this.afhk, false);
			supported &= this.llo<GlApiBinding.fen>("glObjectPtrLabel", -1, out this.afhl, false);
			supported &= this.llo<GlApiBinding.ffu>("glPopDebugGroup", -1, out this.afis, false);
			supported &= this.llo<GlApiBinding.fke>("glPushDebugGroup", -1, out this.afnc, false);
			supported &= this.llo<GlApiBinding.fll>("glShaderStorageBlockBinding", -1, out this.afoj, false);
			supported &= this.llo<GlApiBinding.fml>("glTexBufferRange", -1, out this.afpj, false);
			supported &= this.llo<GlApiBinding.fnc>("glTexStorage2DMultisample", -1, out this.afqa, false);
			supported &= this.llo<GlApiBinding.fne>("glTexStorage3DMultisample", -1, out this.afqc, false);
			supported &= this.llo<GlApiBinding.foy>("glTextureView", -1, out this.afrv, false);
			supported &= this.llo<GlApiBinding.fvi>("glVertexAttribBinding", -1, out this.afyf, false);
			supported &= this.llo<GlApiBinding.fvk>("glVertexAttribFormat", -1, out this.afyh, false);
			supported &= this.llo<GlApiBinding.fwg>("glVertexAttribIFormat", -1, out this.afzd, false);
			supported &= this.llo<GlApiBinding.fxj>("glVertexAttribLFormat", -1, out this.agag, false);
			supported &= this.llo<GlApiBinding.fxv>("glVertexBindingDivisor", -1, out this.agas, false);
			this.hasVersion43 = supported;
		}
		// Nine loads, all feeding hasVersion44. Each repeats a field from the multi-bind, buffer
		// storage or clear texture block.
		if (this.IsVersionAtLeast(4, 4))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.eep>("glBindBuffersBase", -1, out this.aehn, false);
			supported &= this.llo<GlApiBinding.eeq>("glBindBuffersRange", -1, out this.aeho, false);
			supported &= this.llo<GlApiBinding.eev>("glBindImageTextures", -1, out this.aeht, false);
			supported &= this.llo<GlApiBinding.efa>("glBindSamplers", -1, out this.aehy, false);
			supported &= this.llo<GlApiBinding.efd>("glBindTextures", -1, out this.aeib, false);
			supported &= this.llo<GlApiBinding.efi>("glBindVertexBuffers", -1, out this.aeig, false);
			supported &= this.llo<GlApiBinding.egc>("glBufferStorage", -1, out this.aeja, false);
			supported &= this.llo<GlApiBinding.ehd>("glClearTexImage", -1, out this.aekb, false);
			supported &= this.llo<GlApiBinding.ehe>("glClearTexSubImage", -1, out this.aekc, false);
			this.hasVersion44 = supported;
		}
		// One hundred ten loads, all feeding hasVersion45. Most repeat the ARB direct state access
		// block. aevi, aevl and aevn, for the unsuffixed bounded texture and double-uniform
		// getters, are loaded only here.
		if (this.IsVersionAtLeast(4, 5))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.efe>("glBindTextureUnit", -1, out this.aeic, false);
			supported &= this.llo<GlApiBinding.efw>("glBlitNamedFramebuffer", -1, out this.aeiu, false);
			supported &= this.llo<GlApiBinding.egg>("glCheckNamedFramebufferStatus", -1, out this.aeje, false);
			supported &= this.llo<GlApiBinding.egu>("glClearNamedBufferData", -1, out this.aejs, false);
			supported &= this.llo<GlApiBinding.egw>("glClearNamedBufferSubData", -1, out this.aeju, false);
			supported &= this.llo<GlApiBinding.egy>("glClearNamedFramebufferfi", -1, out this.aejw, false);
			supported &= this.llo<GlApiBinding.egz>("glClearNamedFramebufferfv", -1, out this.aejx, false);
			supported &= this.llo<GlApiBinding.eha>("glClearNamedFramebufferiv", -1, out this.aejy, false);
			supported &= this.llo<GlApiBinding.ehb>("glClearNamedFramebufferuiv", -1, out this.aejz, false);
			supported &= this.llo<GlApiBinding.ehh>("glClipControl", -1, out this.aekf, false);
			supported &= this.llo<GlApiBinding.eie>("glCompressedTextureSubImage1D", -1, out this.aelc, false);
			supported &= this.llo<GlApiBinding.eig>("glCompressedTextureSubImage2D", -1, out this.aele, false);
			supported &= this.llo<GlApiBinding.eii>("glCompressedTextureSubImage3D", -1, out this.aelg, false);
			supported &= this.llo<GlApiBinding.eit>("glCopyNamedBufferSubData", -1, out this.aelr, false);
			supported &= this.llo<GlApiBinding.ejc>("glCopyTextureSubImage1D", -1, out this.aema, false);
			supported &= this.llo<GlApiBinding.eje>("glCopyTextureSubImage2D", -1, out this.aemc, false);
			supported &= this.llo<GlApiBinding.ejg>("glCopyTextureSubImage3D", -1, out this.aeme, false);
			supported &= this.llo<GlApiBinding.ejo>("glCreateBuffers", -1, out this.aemm, false);
			supported &= this.llo<GlApiBinding.ejq>("glCreateFramebuffers", -1, out this.aemo, false);
			supported &= this.llo<GlApiBinding.ejt>("glCreateProgramPipelines", -1, out this.aemr, false);
			supported &= this.llo<GlApiBinding.eju>("glCreateQueries", -1, out this.aems, false);
			supported &= this.llo<GlApiBinding.ejv>("glCreateRenderbuffers", -1, out this.aemt, false);
			supported &= this.llo<GlApiBinding.ejw>("glCreateSamplers", -1, out this.aemu, false);
			supported &= this.llo<GlApiBinding.ekc>("glCreateTextures", -1, out this.aena, false);
			supported &= this.llo<GlApiBinding.ekd>("glCreateTransformFeedbacks", -1, out this.aenb, false);
			supported &= this.llo<GlApiBinding.eke>("glCreateVertexArrays", -1, out this.aenc, false);
			supported &= this.llo<GlApiBinding.elq>("glDisableVertexArrayAttrib", -1, out this.aeoo, false);
			supported &= this.llo<GlApiBinding.ene>("glEnableVertexArrayAttrib", -1, out this.aeqc, false);
			supported &= this.llo<GlApiBinding.ent>("glFlushMappedNamedBufferRange", -1, out this.aeqr, false);
			supported &= this.llo<GlApiBinding.eop>("glGenerateTextureMipmap", -1, out this.aern, false);
			supported &= this.llo<GlApiBinding.epx>("glGetCompressedTextureImage", -1, out this.aesv, false);
			supported &= this.llo<GlApiBinding.epz>("glGetCompressedTextureSubImage", -1, out this.aesx, false);
			supported &= this.llo<GlApiBinding.eqn>("glGetGraphicsResetStatus", -1, out this.aetl, false);
			supported &= this.llo<GlApiBinding.ero>("glGetNamedBufferParameteri64v", -1, out this.aeum, false);
			supported &= this.llo<GlApiBinding.erp>("glGetNamedBufferParameteriv", -1, out this.aeun, false);
			supported &= this.llo<GlApiBinding.ers>("glGetNamedBufferPointerv", -1, out this.aeuq, false);
			supported &= this.llo<GlApiBinding.eru>("glGetNamedBufferSubData", -1, out this.aeus, false);
			supported &= this.llo<GlApiBinding.erw>("glGetNamedFramebufferAttachmentParameteriv", -1, out this.aeuu, false);
			supported &= this.llo<GlApiBinding.ery>("glGetNamedFramebufferParameteriv", -1, out this.aeuw, false);
			supported &= this.llo<GlApiBinding.esg>("glGetNamedRenderbufferParameteriv", -1, out this.aeve, false);
			supported &= this.llo<GlApiBinding.esk>("glGetnCompressedTexImage", -1, out this.aevi, false);
			supported &= this.llo<GlApiBinding.esn>("glGetnTexImage", -1, out this.aevl, false);
			supported &= this.llo<GlApiBinding.esp>("glGetnUniformdv", -1, out this.aevn, false);
			supported &= this.llo<GlApiBinding.esr>("glGetnUniformfv", -1, out this.aevp, false);
			supported &= this.llo<GlApiBinding.esu>("glGetnUniformiv", -1, out this.aevs, false);
			supported &= this.llo<GlApiBinding.esx>("glGetnUniformuiv", -1, out this.aevv, false);
			supported &= this.llo<GlApiBinding.eul>("glGetQueryBufferObjecti64v", -1, out this.aexj, false);
			supported &= this.llo<GlApiBinding.eum>("glGetQueryBufferObjectiv", -1, out this.aexk, false);
			supported &= this.llo<GlApiBinding.eun>("glGetQueryBufferObjectui64v", -1, out this.aexl, false);
			supported &= this.llo<GlApiBinding.euo>("glGetQueryBufferObjectuiv", -1, out this.aexm, false);
			supported &= this.llo<GlApiBinding.evv>("glGetTextureImage", -1, out this.aeyt, false);
			supported &= this.llo<GlApiBinding.evx>("glGetTextureLevelParameterfv", -1, out this.aeyv, false);
			supported &= this.llo<GlApiBinding.evz>("glGetTextureLevelParameteriv", -1, out this.aeyx, false);
			supported &= this.llo<GlApiBinding.ewb>("glGetTextureParameterfv", -1, out this.aeyz, false);
			supported &= this.llo<GlApiBinding.ewd>("glGetTextureParameterIiv", -1, out this.aezb, false);
			supported &= this.llo<GlApiBinding.ewf>("glGetTextureParameterIuiv", -1, out this.aezd, false);
			supported &= this.llo<GlApiBinding.ewh>("glGetTextureParameteriv", -1, out this.aezf, false);
			supported &= this.llo<GlApiBinding.ewl>("glGetTextureSubImage", -1, out this.aezj, false);
			supported &= this.llo<GlApiBinding.ewm>("glGetTransformFeedbacki_v", -1, out this.aezk, false);
			supported &= this.llo<GlApiBinding.ewn>("glGetTransformFeedbacki64_v", -1, out this.aezl, false);
			supported &= this.llo<GlApiBinding.ewo>("glGetTransformFeedbackiv", -1, out this.aezm, false);
			supported &= this.llo<GlApiBinding.exc>("glGetVertexArrayIndexed64iv", -1, out this.afaa, false);
			supported &= this.llo<GlApiBinding.exd>("glGetVertexArrayIndexediv", -1, out this.afab, false);
			supported &= this.llo<GlApiBinding.exg>("glGetVertexArrayiv", -1, out this.afae, false);
			supported &= this.llo<GlApiBinding.eyb>("glInvalidateNamedFramebufferData", -1, out this.afaz, false);
			supported &= this.llo<GlApiBinding.eyc>("glInvalidateNamedFramebufferSubData", -1, out this.afba, false);
			supported &= this.llo<GlApiBinding.ezz>("glMapNamedBuffer", -1, out this.afcx, false);
			supported &= this.llo<GlApiBinding.fab>("glMapNamedBufferRange", -1, out this.afcz, false);
			supported &= this.llo<GlApiBinding.fbe>("glMemoryBarrierByRegion", -1, out this.afec, false);
			supported &= this.llo<GlApiBinding.fct>("glNamedBufferData", -1, out this.affr, false);
			supported &= this.llo<GlApiBinding.fcy>("glNamedBufferStorage", -1, out this.affw, false);
			supported &= this.llo<GlApiBinding.fcz>("glNamedBufferSubData", -1, out this.affx, false);
			supported &= this.llo<GlApiBinding.fdb>("glNamedFramebufferDrawBuffer", -1, out this.affz, false);
			supported &= this.llo<GlApiBinding.fdc>("glNamedFramebufferDrawBuffers", -1, out this.afga, false);
			supported &= this.llo<GlApiBinding.fdd>("glNamedFramebufferParameteri", -1, out this.afgb, false);
			supported &= this.llo<GlApiBinding.fdf>("glNamedFramebufferReadBuffer", -1, out this.afgd, false);
			supported &= this.llo<GlApiBinding.fdg>("glNamedFramebufferRenderbuffer", -1, out this.afge, false);
			supported &= this.llo<GlApiBinding.fdk>("glNamedFramebufferTexture", -1, out this.afgi, false);
			supported &= this.llo<GlApiBinding.fdq>("glNamedFramebufferTextureLayer", -1, out this.afgo, false);
			supported &= this.llo<GlApiBinding.fee>("glNamedRenderbufferStorage", -1, out this.afhc, false);
			supported &= this.llo<GlApiBinding.feg>("glNamedRenderbufferStorageMultisample", -1, out this.afhe, false);
			supported &= this.llo<GlApiBinding.fkj>("glReadnPixels", -1, out this.afnh, false);
			supported &= this.llo<GlApiBinding.fnj>("glTextureBarrier", -1, out this.afqh, false);
			supported &= this.llo<GlApiBinding.fnl>("glTextureBuffer", -1, out this.afqj, false);
			supported &= this.llo<GlApiBinding.fnn>("glTextureBufferRange", -1, out this.afql, false);
			supported &= this.llo<GlApiBinding.fnu>("glTextureParameterf", -1, out this.afqs, false);
			supported &= this.llo<GlApiBinding.fnw>("glTextureParameterfv", -1, out this.afqu, false);
			supported &= this.llo<GlApiBinding.fny>("glTextureParameteri", -1, out this.afqw, false);
			supported &= this.llo<GlApiBinding.foa>("glTextureParameterIiv", -1, out this.afqy, false);
			supported &= this.llo<GlApiBinding.foc>("glTextureParameterIuiv", -1, out this.afra, false);
			supported &= this.llo<GlApiBinding.foe>("glTextureParameteriv", -1, out this.afrc, false);
			supported &= this.llo<GlApiBinding.foh>("glTextureStorage1D", -1, out this.afrf, false);
			supported &= this.llo<GlApiBinding.foj>("glTextureStorage2D", -1, out this.afrh, false);
			supported &= this.llo<GlApiBinding.fol>("glTextureStorage2DMultisample", -1, out this.afrj, false);
			supported &= this.llo<GlApiBinding.fon>("glTextureStorage3D", -1, out this.afrl, false);
			supported &= this.llo<GlApiBinding.fop>("glTextureStorage3DMultisample", -1, out this.afrn, false);
			supported &= this.llo<GlApiBinding.fos>("glTextureSubImage1D", -1, out this.afrp, false);
			supported &= this.llo<GlApiBinding.fou>("glTextureSubImage2D", -1, out this.afrr, false);
			supported &= this.llo<GlApiBinding.fow>("glTextureSubImage3D", -1, out this.afrt, false);
			supported &= this.llo<GlApiBinding.foz>("glTransformFeedbackBufferBase", -1, out this.afrw, false);
			supported &= this.llo<GlApiBinding.fpa>("glTransformFeedbackBufferRange", -1, out this.afrx, false);
			supported &= this.llo<GlApiBinding.fsq>("glUnmapNamedBuffer", -1, out this.afvn, false);
			supported &= this.llo<GlApiBinding.fsx>("glVertexArrayAttribBinding", -1, out this.afvu, false);
			supported &= this.llo<GlApiBinding.fsy>("glVertexArrayAttribFormat", -1, out this.afvv, false);
			supported &= this.llo<GlApiBinding.fsz>("glVertexArrayAttribIFormat", -1, out this.afvw, false);
			supported &= this.llo<GlApiBinding.fta>("glVertexArrayAttribLFormat", -1, out this.afvx, false);
			supported &= this.llo<GlApiBinding.ftb>("glVertexArrayBindingDivisor", -1, out this.afvy, false);
			supported &= this.llo<GlApiBinding.ftf>("glVertexArrayElementBuffer", -1, out this.afwc, false);
			supported &= this.llo<GlApiBinding.ftv>("glVertexArrayVertexBuffer", -1, out this.afws, false);
			supported &= this.llo<GlApiBinding.ftw>("glVertexArrayVertexBuffers", -1, out this.afwt, false);
			this.hasVersion45 = supported;
		}
		// Four loads, all feeding hasVersion46. Each field was also loaded by an extension block:
		// indirect parameters, polygon offset clamp or gl_spirv.
		if (this.IsVersionAtLeast(4, 6))
		{
			bool supported = true;
			supported &= this.llo<GlApiBinding.fbk>("glMultiDrawArraysIndirectCount", -1, out this.afei, false);
			supported &= this.llo<GlApiBinding.fbq>("glMultiDrawElementsIndirectCount", -1, out this.afeo, false);
			supported &= this.llo<GlApiBinding.fft>("glPolygonOffsetClamp", -1, out this.afir, false);
			supported &= this.llo<GlApiBinding.fls>("glSpecializeShader", -1, out this.afoq, false);
			this.hasVersion46 = supported;
		}
	}

	/// <summary>
	/// Adds one library file name, with no directory, to the collection the base class passes in.
	/// It is the only candidate this class contributes.
	/// </summary>
	protected override void AddSearchPaths(IMatchTest<string> names)
	{
		names.Add("Opengl32.dll");
	}

	/// <summary>
	/// Returns the extension name at index, or null once index reaches the count the driver
	/// reports, so a caller can enumerate by counting up from 0 until null. The count is queried
	/// again on every call rather than cached. Only the upper bound is tested, and a negative index
	/// is passed to GetIndexedString unchanged. Example: with a reported count of 300, index 299
	/// returns a name and index 300 returns null.
	/// </summary>
	protected override string GetExtensionName(int index)
	{
		int[] array;
		// The count is read into a new one-element array. Unlike in GetVideoMemory, no
		// QuerySucceeded check follows, so array[0] is used as is.
		this.GetIntegerValue(33309, array = this.NewResultArray(1));
		if (index >= array[0])
		{
			return null;
		}
		// Fetches the indexed string through the glGetStringi delegate. A zero pointer from the
		// driver becomes null through Marshal.PtrToStringAnsi, which a caller cannot tell apart
		// from the null returned past the end.
		return this.GetIndexedString(7939, index);
	}

	/// <summary>
	/// Up to four driver queries are tried. A result is folded in through MathUtil.Max only when
	/// the QuerySucceeded() check after that query passes. Unsupported queries are expected to fail that
	/// check and are skipped.
	/// </summary>
	protected override int GetVideoMemory()
	{
		// BeginQueries is called once with a label before the four queries. Each query is then
		// followed directly by its QuerySucceeded check, so that query-then-check pairing has to
		// stay intact when a query is added or reordered.
		this.BeginQueries("GL.VideoMemory");
		int[] array;
		// Starting at 0 means that if every QuerySucceeded check fails, nothing is folded in and
		// the method returns (0 + 1023) >> 10, which is 0.
		int kilobytes = 0;
		// Each of the four queries passes a fixed constant and a result array from
		// NewResultArray(1), and array[0] is read only inside the matching success branch.
		this.GetIntegerValue(36936, array = this.NewResultArray(1));
		if (this.QuerySucceeded())
		{
			kilobytes = MathUtil.Max(kilobytes, array[0]);
		}
		this.GetIntegerValue(34811, array = this.NewResultArray(1));
		if (this.QuerySucceeded())
		{
			kilobytes = MathUtil.Max(kilobytes, array[0]);
		}
		this.GetIntegerValue(34812, array = this.NewResultArray(1));
		if (this.QuerySucceeded())
		{
			kilobytes = MathUtil.Max(kilobytes, array[0]);
		}
		this.GetIntegerValue(34813, array = this.NewResultArray(1));
		if (this.QuerySucceeded())
		{
			kilobytes = MathUtil.Max(kilobytes, array[0]);
		}
		// The + operator binds tighter than >>, so this computes (kilobytes + 1023) >> 10,
		// dividing by 1024 and rounding up. Example: 2,097,152 gives 2,098,175 >> 10 = 2048, 1500
		// gives 2523 >> 10 = 2, and 1024 gives exactly 1.
		return kilobytes + 1023 >> 10;
	}

	/// <summary>
	/// Reads the driver's version string through the glGetString delegate with a fixed query
	/// constant. A zero pointer from the driver yields null rather than an empty string.
	/// </summary>
	protected override string GetVersionString()
	{
		return this.GetStringValue(7938);
	}
}
