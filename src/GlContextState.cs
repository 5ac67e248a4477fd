/*
 * Two partial classes share one driver context. GlContextState caches vertex arrays keyed by
 * PipelineStateKey (group, view, format) and framebuffers keyed by ResourceBindings. EffectBase2
 * links per-shader-set programs on first use, writes parameter values into per-buffer byte windows
 * and records dirty ranges. BeginPass uploads only those dirty ranges and applies render-state
 * differences. The effect keeps the context's bound vertex array in step by calling SetTargetView
 * and SetTargetFormat from PrepareFirstPass, BeginPass and OnDeactivate. Each release makes the
 * context current first, deletes driver objects only when that succeeds, and drops its references
 * either way.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591
internal abstract partial class GlContextState : GraphicsObject, IDriverContextHolder
{
	public override sealed bool HasPendingWork
	{
		get
		{
			return pendingTasks > 0;
		}
	}

	public IGlContext Context => context;

	/// <summary>
	/// If the context cannot be made current, base processing is skipped and false is returned;
	/// otherwise the base work runs between MakeCurrent and ReleaseCurrent.
	/// </summary>
	public override sealed bool ProcessPending()
	{
		if (!context.MakeCurrent("GLContext.Wait"))
		{
			return false;
		}
		bool result = base.ProcessPending();
		context.ReleaseCurrent();
		return result;
	}

	/// <summary>
	/// isCurrent decides only whether driver objects are deleted; both caches are nulled even when
	/// MakeCurrent failed, so their ids are then dropped undeleted. Base resources are released
	/// while the context is still current.
	/// </summary>
	protected override void ReleaseResources()
	{
		bool isCurrent = context.MakeCurrent("GLContext.DisposeResources");
		base.ReleaseResources();
		if (vertexArrays != null)
		{
			if (isCurrent)
			{
				int[] akty = vertexArrays.ValueArray;
				foreach (int programID in akty)
				{
					DeleteVertexArray(programID);
				}
			}
			vertexArrays = null;
		}
		if (frameBuffers != null)
		{
			if (isCurrent)
			{
				int[] akty2 = frameBuffers.ValueArray;
				foreach (int frameBufferID in akty2)
				{
					DeleteFrameBuffer(frameBufferID);
				}
			}
			frameBuffers = null;
		}
		if (isCurrent)
		{
			context.ReleaseCurrent();
		}
		if (context != null)
		{
			context.Dispose();
			context = null;
		}
	}

	/// <summary>
	/// Probes support by building and disposing a 16x16 render target in the format; only
	/// GraphicsException maps to false, any other exception propagates.
	/// </summary>
	protected sealed override bool TryValidateFormat(SurfaceFlags format)
	{
		try
		{
			CreateRenderTarget(16, 16, format, 0L, 1f, 0).Dispose();
			return true;
		}
		catch (GraphicsException)
		{
			return false;
		}
	}

	/// <summary>
	/// Removes every cached framebuffer whose bindings contain renderTarget. The cache entry goes
	/// even if the context is not current; only the driver deletion is skipped.
	/// </summary>
	internal void CleanFrameBuffers(IContainerNode renderTarget)
	{
		bool isCurrent = context.MakeCurrent("GLContext.FrameBufferCleanup");
		ResourceBindings[] aktx = frameBuffers.FirstKeys.__n42825cb2f8ce69d3fd913986();
		for (int i = 0; i < aktx.Length; i++)
		{
			if (aktx[i].Contains(renderTarget))
			{
				int programID = frameBuffers.Remove(aktx[i], 0);
				if (isCurrent)
				{
					DeleteFrameBuffer(programID);
				}
			}
		}
		if (isCurrent)
		{
			context.ReleaseCurrent();
		}
	}

	/// <summary>
	/// Returns early when the key equals currentLayoutKey, so repeated calls cause no rebinding. An
	/// empty key binds 0. A cached value of 0 counts as missing, so a vertex array is created for
	/// (group, format, view) and stored before binding.
	/// </summary>
	void SetPipelineState(PipelineStateKey key)
	{
		if (currentLayoutKey.Equals(key))
		{
			return;
		}
		currentLayoutKey = key;
		if (key.IsEmpty)
		{
			BindVertexArray(0);
			return;
		}
		int layout;
		if ((layout = vertexArrays.GetValueOrDefault(key, 0)) == 0)
		{
			layout = CreateVertexArray(key.Group, key.Format, key.View);
			vertexArrays.Put(key, layout);
		}
		BindVertexArray(layout);
	}

	/// <summary>
	/// Replaces only the view, keeping group and format. For example, after PrepareFirstPass and
	/// BeginPass on program 5 the key is (group, attributeLocations, 5); the first use of that
	/// combination creates a vertex array.
	/// </summary>
	internal void SetTargetView(Grid2<int> view)
	{
		SetPipelineState(new PipelineStateKey(currentLayoutKey.Group, view, currentLayoutKey.Format));
	}

	internal void SetTargetFormat(int format)
	{
		SetPipelineState(new PipelineStateKey(currentLayoutKey.Group, currentLayoutKey.View, format));
	}

	/// <summary>
	/// Matches by reference on Group or View, not by Equals; a null argument matches nothing on its
	/// side. The effect's release passes (null, attributeLocations) to drop every layout built for
	/// its attributes.
	/// </summary>
	internal void CleanInputLayouts(IRenderGroup group, Grid2<int> view)
	{
		bool madeCurrent = context.MakeCurrent("GLContext.InputLayoutCleanup");
		PipelineStateKey[] akty = vertexArrays.FirstKeys.__n42825cb2f8ce69d3fd913986();
		for (int i = 0; i < akty.Length; i++)
		{
			var key = akty[i];
			if ((group != null && (object)group == (object)key.Group) || (view != null && (object)view == (object)key.View))
			{
				int programID = vertexArrays.Remove(key, 0);
				if (madeCurrent)
				{
					DeleteVertexArray(programID);
				}
			}
		}
		if (madeCurrent)
		{
			context.ReleaseCurrent();
		}
	}
}

internal abstract partial class EffectBase2<T0> : EffectCore<T0> where T0 : GraphicsObject2
{
	/// <summary>
	/// Counts entries in samplers; ReleaseResources uses it to delete each sampler.
	/// </summary>
	public int ParameterCount => samplers.Length;

	/// <summary>
	/// The active shader set's program must be positive. The per-program binding comes from
	/// parameterStorageBindings, filled by DeclareParameter; a negative binding means this program
	/// does not use the buffer. A null or non-IReadable value binds handle 0.
	/// </summary>
	public override sealed void SetReferenceParameter(int parameter, int index, IGridBuffer value)
	{
		int pass;
		if ((pass = passPrograms.GetSlot(activeShaderSet)) <= 0)
		{
			return;
		}
		int slot;
		if ((slot = parameterStorageBindings.GetCell(parameter, pass)) >= 0)
		{
			IReadable readable = value as IReadable;
			BindStorageBuffer(readable == null ? 0 : IntPtrExtensions.ToInt32(readable.Handle), slot);
		}
	}

	/// <summary>
	/// Column 0 of uniformSlots holds the slot of a uniform shared across programs; a negative
	/// value drops the write. GetParameterSlice returns null on a size mismatch, so a float sent to
	/// a 16-byte uniform is silently ignored.
	/// </summary>
	public override sealed void SetFloatParameter(int parameter, int index, float value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 4)) != null)
			{
				val.PutFloat(value);
			}
		}
	}

	public override sealed void SetIntParameter(int parameter, int index, int value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 4)) != null)
			{
				val.PutInt32(value);
			}
		}
	}

	/// <summary>
	/// Writes two 8-byte rows from the upper-left 2x2 of the value. When rowMajor is false the same
	/// elements are written transposed (M00,M10 then M01,M11).
	/// </summary>
	public override sealed void SetMatrix3x2Parameter(int parameter, int index, Matrix4 value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (rowMajor.GetSlot(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.M00);
				val.PutFloat(value.M01);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 8)) != null)
			{
				val.PutFloat(value.M10);
				val.PutFloat(value.M11);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.M00);
				val.PutFloat(value.M10);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 8)) != null)
			{
				val.PutFloat(value.M01);
				val.PutFloat(value.M11);
			}
		}
	}

	/// <summary>
	/// Three 12-byte rows; the non-row-major path writes columns instead of rows.
	/// </summary>
	public override sealed void SetMatrix3x3Parameter(int parameter, int index, AffineMatrix value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (rowMajor.GetSlot(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 12)) != null)
			{
				val.PutFloat(value.M00);
				val.PutFloat(value.M01);
				val.PutFloat(value.M02);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 12)) != null)
			{
				val.PutFloat(value.M10);
				val.PutFloat(value.M11);
				val.PutFloat(value.M12);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 12)) != null)
			{
				val.PutFloat(value.M20);
				val.PutFloat(value.M21);
				val.PutFloat(value.M22);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 12)) != null)
			{
				val.PutFloat(value.M00);
				val.PutFloat(value.M10);
				val.PutFloat(value.M20);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 12)) != null)
			{
				val.PutFloat(value.M01);
				val.PutFloat(value.M11);
				val.PutFloat(value.M21);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 12)) != null)
			{
				val.PutFloat(value.M02);
				val.PutFloat(value.M12);
				val.PutFloat(value.M22);
			}
		}
	}

	/// <summary>
	/// The two paths need different layouts. Row-major writes four 12-byte rows (M11..M43).
	/// Otherwise it writes three 16-byte rows, each holding one column index from all four rows. If
	/// the layout's row count and size disagree with the chosen path, every slice is null and
	/// nothing is written.
	/// </summary>
	public override sealed void SetMatrix3x4Parameter(int parameter, int index, BlendMode value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (rowMajor.GetSlot(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 12)) != null)
			{
				val.PutFloat(value.M11);
				val.PutFloat(value.M12);
				val.PutFloat(value.M13);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 12)) != null)
			{
				val.PutFloat(value.M21);
				val.PutFloat(value.M22);
				val.PutFloat(value.M23);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 12)) != null)
			{
				val.PutFloat(value.M31);
				val.PutFloat(value.M32);
				val.PutFloat(value.M33);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 12)) != null)
			{
				val.PutFloat(value.M41);
				val.PutFloat(value.M42);
				val.PutFloat(value.M43);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.M11);
				val.PutFloat(value.M21);
				val.PutFloat(value.M31);
				val.PutFloat(value.M41);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.M12);
				val.PutFloat(value.M22);
				val.PutFloat(value.M32);
				val.PutFloat(value.M42);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.M13);
				val.PutFloat(value.M23);
				val.PutFloat(value.M33);
				val.PutFloat(value.M43);
			}
		}
	}

	/// <summary>
	/// Four 16-byte rows either way; the non-row-major path transposes.
	/// </summary>
	public override sealed void SetMatrix4x4Parameter(int parameter, int index, BlendMode value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (rowMajor.GetSlot(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.M11);
				val.PutFloat(value.M12);
				val.PutFloat(value.M13);
				val.PutFloat(value.M14);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.M21);
				val.PutFloat(value.M22);
				val.PutFloat(value.M23);
				val.PutFloat(value.M24);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.M31);
				val.PutFloat(value.M32);
				val.PutFloat(value.M33);
				val.PutFloat(value.M34);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 16)) != null)
			{
				val.PutFloat(value.M41);
				val.PutFloat(value.M42);
				val.PutFloat(value.M43);
				val.PutFloat(value.M44);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.M11);
				val.PutFloat(value.M21);
				val.PutFloat(value.M31);
				val.PutFloat(value.M41);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.M12);
				val.PutFloat(value.M22);
				val.PutFloat(value.M32);
				val.PutFloat(value.M42);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.M13);
				val.PutFloat(value.M23);
				val.PutFloat(value.M33);
				val.PutFloat(value.M43);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 16)) != null)
			{
				val.PutFloat(value.M14);
				val.PutFloat(value.M24);
				val.PutFloat(value.M34);
				val.PutFloat(value.M44);
			}
		}
	}

	/// <summary>
	/// A null or non-IReadable value clears the texture unit with handle 0 and length 0. The
	/// IRasterNode overload below behaves the same way.
	/// </summary>
	public override sealed void SetObjectParameter(int parameter, int index, IGridSlice value)
	{
		IReadable readable;
		if ((readable = value as IReadable) == null)
		{
			BindResource(parameter, index, 0, 0);
		}
		else
		{
			BindResource(parameter, index, IntPtrExtensions.ToInt32(readable.Handle), readable.Length);
		}
	}

	public override sealed void SetObjectParameter(int parameter, int index, IRasterNode value)
	{
		IReadable readable;
		if ((readable = value as IReadable) == null)
		{
			BindResource(parameter, index, 0, 0);
		}
		else
		{
			BindResource(parameter, index, IntPtrExtensions.ToInt32(readable.Handle), readable.Length);
		}
	}

	public override sealed void ClearParameter(int parameter, int index)
	{
		BindResource(parameter, index, 0, 0);
	}

	/// <summary>
	/// Shared uniforms are used when blockIndices has an entry for the program and the uniform's
	/// buffer index (uniformLocations X). Other parameters are used when they have a per-program
	/// uniform slot or a storage binding.
	/// </summary>
	public override sealed bool IsResourceUsed(int parameter, int passIndex)
	{
		int pass;
		if ((pass = passPrograms.GetSlot(passIndex)) == 0)
		{
			return false;
		}
		int slot;
		if ((slot = uniformSlots.GetCell(parameter, 0)) != -1)
		{
			slot = uniformLocations.GetSlot(slot).X;
			return !(blockIndices.GetCell(pass, slot) == -1);
		}
		if (uniformSlots.GetCell(parameter, pass) != -1)
		{
			return true;
		}
		if (parameterStorageBindings.GetCell(parameter, pass) != -1)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Each vector setter writes one row whose size must equal the layout size: 8, 12 or 16 bytes.
	/// </summary>
	public override sealed void SetVector2Parameter(int parameter, int index, Vector2f value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.X);
				val.PutFloat(value.Y);
			}
		}
	}

	public override sealed void SetVector3Parameter(int parameter, int index, Vector32 value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 12)) != null)
			{
				val.PutFloat(value.X);
				val.PutFloat(value.Y);
				val.PutFloat(value.Z);
			}
		}
	}

	public override sealed void SetVector4Parameter(int parameter, int index, FloatVector4 value)
	{
		if ((parameter = uniformSlots.GetCell(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.X);
				val.PutFloat(value.Y);
				val.PutFloat(value.Z);
				val.PutFloat(value.W);
			}
		}
	}

	/// <summary>
	/// A negative phase resets everything and clears both masks. Phase 0 applies the difference
	/// from source's view for the active shader set, disabling before enabling. For example,
	/// enabledStates 0110, current 0011 and reapplyStates 0010 give enabled 0011 and disabled 0100.
	/// A positive phase turns off all enabled states.
	/// </summary>
	public virtual void UpdateRenderState(int phase)
	{
		if (phase < 0)
		{
			ResetRenderStates();
			enabledStates = 0;
			reapplyStates = 0;
		}
		else if (phase == 0)
		{
			FieldFlags current = source.GetView(activeShaderSet);
			FieldFlags enabled = current & ~enabledStates;
			enabled |= enabledStates & reapplyStates;
			FieldFlags disabled = ~current & enabledStates;
			enabledStates = current;
			reapplyStates = 0;
			if (disabled != 0)
			{
				SetRenderStates(disabled, false);
			}
			if (enabled != 0)
			{
				SetRenderStates(enabled, true);
			}
		}
		else if (enabledStates != 0)
		{
			if (enabledStates != 0)
			{
				SetRenderStates(enabledStates, false);
			}
			enabledStates = 0;
		}
	}

	public void AssignSampler(string name, MaskFlags value)
	{
		AssignSamplerState(name, ResolveResourceSlot(value));
	}

	/// <summary>
	/// Compiles first so slotsByName and textureUnits exist. For each program, every texture unit
	/// of the program-scoped resource receives the sampler's driver id in passSamplers. It throws
	/// only when no program has the resource.
	/// </summary>
	public void AssignSamplerState(string name, int sampler)
	{
		bool found = false;
		CompilePasses();
		for (int i = 0; i < passPrograms.Length; i++)
		{
			int pass = passPrograms.GetSlot(i);
			int resource;
			if ((resource = ((IPairCollection<string, int>)slotsByName).GetValueOrDefault(ScopedName(name, pass), -1)) >= 0)
			{
				found = true;
				int[] array = textureUnits.GetCell(pass, resource);
				foreach (int unit in array)
				{
					passSamplers.SetCell(pass, unit, samplers.GetSlot(sampler));
				}
			}
		}
		if (!found)
		{
			throw GraphicsException.Create("GLEffect.SamplerStateAssign", TextBuilder.Concat("No such texture resource: ", name));
		}
	}

	public int AddBuffer([Borrowed] int value)
	{
		int Length = samplers.Length;
		samplers.SetSlot(Length, value);
		return Length;
	}

	/// <summary>
	/// Caches by the integer value of the flags, so equal flags share one driver sampler: the first
	/// call creates, configures and appends it, and later calls return the same slot.
	/// </summary>
	[Configure]
	public int ResolveResourceSlot(MaskFlags value)
	{
		int key = (int)value;
		int slot;
		if ((slot = samplerSlots.GetValueOrDefault(key, -1)) < 0)
		{
			slot = CreateSampler();
			SetSamplerModes(slot, value);
			slot = AddBuffer(slot);
			samplerSlots.Put(key, slot);
		}
		return slot;
	}

	/// <summary>
	/// Rejects a repeated name, and rejects an attribute with the same semantic whose
	/// FromBounds(start, start + count) range overlaps an existing one. For example, an existing
	/// range 0..2 conflicts with a new start 1, count 1.
	/// </summary>
	public void DeclareVertexAttribute(string name, int location, Direction2 semantic, int start = 0, int count = 1)
	{
		if (declaredAttributes.ContainsKey(name))
		{
			throw GraphicsException.Create("GLEffect.VertexAttributeDeclare", TextBuilder.Concat("Vertex attribute has already been declared: ", name));
		}
		foreach (MapEntry<string, IntVector4> item in declaredAttributes)
		{
			// pip holds the vector stored by Put below: X location, Y semantic, Z start, W count.
			IntVector4 pip = item.pip;
			if ((int)semantic == pip.Y && Point.FromBounds(start, start + count).Overlaps(Point.FromBounds(pip.Z, pip.Z + pip.W)))
			{
				throw GraphicsException.Create("GLEffect.VertexAttributeDeclare", TextBuilder.CreateEncoder("Vertex attributes have conflicting semantics: #, #").Append(name, (TextEscaper)null).njh(item.pio, (TextEscaper)null));
			}
		}
		declaredAttributes.Put(name, new IntVector4(location, (int)semantic, start, count));
	}

	/// <summary>
	/// Null by default, which turns off the binary program cache in CompilePasses.
	/// </summary>
	protected virtual string CacheKeyPrefix => null;

	/// <summary>
	/// Input layouts tied to attributeLocations are removed from the context state's cache first.
	/// Programs, samplers, shaders and uniform buffers are deleted only while the context is
	/// current.
	/// </summary>
	protected override void ReleaseResources()
	{
		// The context is read before contextState is cleared below, because contextState is needed to make the
		// context current.
		var context = contextState.Context;
		bool isCurrent = context.MakeCurrent("GLEffect.DisposeResources");
		if (contextState != null)
		{
			contextState.CleanInputLayouts(null, attributeLocations);
			contextState = null;
		}
		if (passPrograms != null)
		{
			if (isCurrent)
			{
				for (int i = 0; i < shaderSetCount; i++)
				{
					DeleteProgram(passPrograms.GetSlot(i));
				}
			}
			passPrograms = null;
		}
		if (samplers != null)
		{
			if (isCurrent)
			{
				for (int j = 0; j < ParameterCount; j++)
				{
					DeleteSampler(samplers.GetSlot(j));
				}
			}
			samplers = null;
		}
		if (shaders != null)
		{
			if (isCurrent)
			{
				for (int k = 0; k < shaderCount; k++)
				{
					DeleteShader(shaders.GetSlot(k));
				}
			}
			shaders = null;
		}
		// The byte buffers are disposed whether or not the context is current.
		if (uniformData != null)
		{
			for (int l = 0; l < uniformData.Length; l++)
			{
				DisposableHelper<ByteBuffer>.DisposeOne(uniformData.GetSlot(l));
			}
			uniformData = null;
		}
		if (uniformBuffers != null)
		{
			if (isCurrent)
			{
				for (int m = 0; m < uniformBuffers.Length; m++)
				{
					DeleteBuffer(uniformBuffers.GetSlot(m));
				}
			}
			uniformBuffers = null;
		}
		if (isCurrent)
		{
			context.ReleaseCurrent();
		}
		Defines = null;
		contextState = null;
		binaryCacheFolder = null;
		programsByHash = null;
		passSamplers = null;
		shaderHashes = null;
		storageBindings = null;
		shaderStages = null;
		storageSlots = null;
		parameterStorageBindings = null;
		samplerSlots = null;
		uniformLocations = null;
		blockIndices = null;
		dirtyRanges = null;
		agdi = null;
		slotsByName = null;
		rowMajor = null;
		uniformLayouts = null;
		uniformSlots = null;
		textureUnits = null;
		attributeLocations = null;
		declaredAttributes = null;
		base.ReleaseResources();
	}

	protected sealed override void UploadChangedParameters()
	{
		source.Upload(this, false);
		FlushBuffers();
	}

	/// <summary>
	/// Resetting currentProgram to 0 makes the first BeginPass call UseProgram and upload with
	/// true.
	/// </summary>
	protected override void PrepareFirstPass()
	{
		currentProgram = 0;
		contextState.SetTargetView(attributeLocations);
		UpdateRenderState(-1);
	}

	protected sealed override ILogSink CreateInstance()
	{
		return new EffectInstance<T0>(this);
	}

	/// <summary>
	/// Successive calls follow fixed chains: -1→7→4→5→2→1, -3→6→3→1, -2→0. Any value not listed,
	/// including 0 and 1, returns -1.
	/// </summary>
	protected sealed override int NextPassIndex(int shaderBlendState)
	{
		switch (shaderBlendState)
		{
			case -1:
				return 7;
			case -2:
				return 0;
			case -3:
				return 6;
			case 7:
				return 4;
			case 4:
				return 5;
			case 5:
				return 2;
			case 2:
				return 1;
			case 6:
				return 3;
			case 3:
				return 1;
		}
		return -1;
	}

	/// <summary>
	/// The program and format are cleared only when a program is bound. The view is always cleared,
	/// and phase 1 disables every enabled state.
	/// </summary>
	protected override void OnDeactivate()
	{
		if (currentProgram != 0)
		{
			currentProgram = 0;
			UseProgram(0);
			contextState.SetTargetFormat(0);
		}
		contextState.SetTargetView(null);
		UpdateRenderState(1);
	}

	/// <summary>
	/// Checks three cases in order. A shared uniform must match the layout's array size (X, with 0
	/// counted as 1) and kind (W). A storage buffer must not be an array and copies its binding per
	/// program. Otherwise program-scoped uniforms are recorded per program, and it throws if no
	/// program has one.
	/// </summary>
	protected sealed override void DeclareParameter(int parameter, LayerKind kind, string name, int arraySize)
	{
		CompilePasses();
		int slot;
		if ((slot = ((IPairCollection<string, int>)slotsByName).GetValueOrDefault(name, -1)) >= 0)
		{
			if (MathUtil.Max(1, arraySize) != uniformLayouts.GetSlot(slot).X)
			{
				throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Mismatching parameter array size: ", name));
			}
			if ((int)kind != uniformLayouts.GetSlot(slot).W)
			{
				throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Mismatching parameter type: ", name));
			}
			uniformSlots.SetCell(parameter, 0, slot);
		}
		else
		{
			if ((slot = ((IPairCollection<string, int>)storageSlots).GetValueOrDefault(name, -1)) >= 0)
			{
				if (arraySize != 0)
				{
					throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Buffer arrays are not supported: ", name));
				}
				for (int i = 0; i < passPrograms.Length; i++)
				{
					int pass;
					if ((pass = passPrograms.GetSlot(i)) != 0)
					{
						int binding;
						if ((binding = storageBindings.GetCell(pass, slot)) >= 0)
						{
							parameterStorageBindings.SetCell(parameter, pass, binding);
						}
					}
				}
			}
			else
			{
				bool found = false;
				for (int j = 0; j < passPrograms.Length; j++)
				{
					int pass;
					if ((pass = passPrograms.GetSlot(j)) != 0)
					{
						int value;
						if ((value = ((IPairCollection<string, int>)slotsByName).GetValueOrDefault(ScopedName(name, pass), -1)) >= 0)
						{
							uniformSlots.SetCell(parameter, pass, value);
							found = true;
						}
					}
				}
				if (!found)
				{
					throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("No such parameter: ", name));
				}
			}
		}
	}

	/// <summary>
	/// A program change rebinds the program, updates the context's format key and uploads with
	/// true. Upload runs before FlushBuffers, so dirty ranges it leaves are sent within this pass.
	/// </summary>
	protected sealed override void BeginPass()
	{
		int pass = passPrograms.GetSlot(activeShaderSet);
		if (pass != currentProgram)
		{
			UseProgram(currentProgram = pass);
			contextState.SetTargetFormat(pass);
			source.Upload(this, true);
		}
		else
		{
			source.Upload(this, false);
		}
		FlushBuffers();
		UpdateRenderState(0);
	}

	protected sealed override void EndPass()
	{
	}

	/// <summary>
	/// Stage 0 maps to no driver type and throws. The hash of the source strings is kept per
	/// shader; ComputeSourceHash combines these hashes into program cache keys.
	/// </summary>
	protected sealed override void CreateShader(int stage, int shader, FilePath path)
	{
		int type;
		if ((type = GetDriverShaderType(stage)) == 0)
		{
			throw GraphicsException.Create("GLEffect.DoShaderCreate", TextBuilder.CreateParser("Unsupported shader type: #").njh(path.DisplayText, (TextEscaper)null));
		}
		ShaderImporter importer = new ShaderImporter();
		ArrayList<string> sources = new ArrayList<string>(1);
		sources.Add(importer.Read(path, Defines));
		shaders.SetSlot(shader, CompileShader(type, sources.Items, path));
		shaderHashes.SetSlot(shader, Guid128.HashStrings((IEnumerable<string>)sources));
	}

	/// <summary>
	/// The default returns no bytes, so CompilePasses writes no cache files.
	/// </summary>
	[Hook]
	protected virtual Pair<int, sbyte[]> GetProgramBinary(int program)
	{
		return Pair<int, sbyte[]>.Create(0, null);
	}

	/// <summary>
	/// The result follows CompilePasses' contract: a negative value is a loaded program whose id is
	/// its negation (-17 gives 17), and any other value goes to LinkProgram. The default 0 means
	/// link normally.
	/// </summary>
	[Hook]
	protected virtual int LoadProgramBinary(int format, ByteBuffer binary)
	{
		return 0;
	}

	/// <summary>
	/// Builds the per-program lookup key from the "#.#" pattern with the name and program id.
	/// </summary>
	[HotPath]
	static string ScopedName(string name, int pass)
	{
		return TextBuilder.CreateEncoder("#.#").Append(name, (TextEscaper)null)
			.njh((long)pass, default(NumberStyle));
	}

	/// <summary>
	/// Each buffer uploads only its covered dirty window, then its range is cleared. Writes at
	/// 16..32 and 64..80 cover 16..80, giving one 64-byte upload. The trailing call with 0 runs
	/// once, after any upload.
	/// </summary>
	void FlushBuffers()
	{
		bool uploaded = false;
		for (int i = 0; i < uniformData.Length; i++)
		{
			Point range = dirtyRanges.GetSlot(i);
			if (!range.IsEmpty)
			{
				uploaded = true;
				dirtyRanges.SetSlot(i, Point.Cleared);
				UploadUniformBuffer(uniformBuffers.GetSlot(i), uniformData.GetSlot(i).SetWindow(range.Start, range.Length));
			}
		}
		if (uploaded)
		{
			UploadUniformBuffer(0, null);
		}
	}

	/// <summary>
	/// Quietly ignores the request when there is no active program, the parameter is unused in it,
	/// no units exist, or index is outside the unit array.
	/// </summary>
	void BindResource(int parameter, int index, int handle, int length)
	{
		int pass;
		if ((pass = passPrograms.GetSlot(activeShaderSet)) <= 0)
		{
			return;
		}
		int slot;
		if ((slot = uniformSlots.GetCell(parameter, pass)) < 0)
		{
			return;
		}
		int[] array;
		if ((array = textureUnits.GetCell(pass, slot)) == null)
		{
			return;
		}
		if (index < 0 || index >= array.Length)
		{
			return;
		}
		int unit = array[index];
		BindTexture(unit, handle, length);
	}

	/// <summary>
	/// Layout X is the array length, Y the row count and Z the row size in bytes. Location X is the
	/// buffer index, Y the base offset, Z the element stride and W the row stride. With base 32,
	/// stride 64 and row stride 16, index 1 row 2 gives offset 128. That window is added to the
	/// dirty range.
	/// </summary>
	ByteBuffer GetParameterSlice(int parameter, int index, int row, int size)
	{
		IntVector4 layout = uniformLayouts.GetSlot(parameter);
		if (index < 0 || index >= layout.X)
		{
			return null;
		}
		if (row < 0 || row >= layout.Y)
		{
			return null;
		}
		if (size != layout.Z)
		{
			return null;
		}
		IntVector4 location = uniformLocations.GetSlot(parameter);
		ByteBuffer val;
		if ((val = uniformData.GetSlot(location.X)) == null)
		{
			return null;
		}
		int offset = location.Y + location.Z * index + location.W * row;
		Point range = Point.FromBounds(offset, offset + size);
		dirtyRanges.SetSlot(location.X, dirtyRanges.GetSlot(location.X).Cover(range));
		return val.SetWindow(offset, size);
	}

	/// <summary>
	/// Missing stages contribute "-". Identical shader combinations hash alike, so programsByHash
	/// lets shader sets share one program.
	/// </summary>
	Guid128 ComputeSourceHash(int pass)
	{
		IIndexedList<string> hashes = new ArrayList<string>(12);
		for (int i = 0; i < shaderTypeCount; i++)
		{
			int shader;
			if ((shader = GetShaderIndex(pass, i)) < 0)
			{
				hashes.Add("-");
			}
			else
			{
				hashes.Add(shaderHashes.GetSlot(shader).ToString());
			}
		}
		return Guid128.HashStrings((IEnumerable<string>)hashes);
	}

	/// <summary>
	/// Runs once. Each shader set with shaders reuses a program by source hash, or else tries the
	/// binary cache, then links and stores the program. Defines, agdi and declaredAttributes are
	/// cleared at the end, so values set later are not seen by this compile.
	/// </summary>
	void CompilePasses()
	{
		if (passesCompiled)
		{
			return;
		}
		CreateShaders(0);
		passesCompiled = true;
		string prefix = CacheKeyPrefix;
		agdi = new ConfigHashMap<string, int>(StringUtil.knz, StringUtil.koa, 12);
		for (int i = 0; i < shaderSetCount; i++)
		{
			if (!HasShaders(i))
			{
				continue;
			}
			Guid128 sourceHash = ComputeSourceHash(i);
			Guid128 platformHash;
			int program;
			if ((program = ((IPairCollection<Guid128, int>)programsByHash).GetValueOrDefault(sourceHash, -1)) >= 0)
			{
				passPrograms.SetSlot(i, program);
				continue;
			}
			// Driver strings feed a second hash, so a different driver does not match a cached
			// binary.
			platformHash = Guid128.HashStrings((IEnumerable<string>)ArrayUtil2<string>.Wrap(GetDriverStrings()));
			program = 0;
			bool useCache = prefix != null && binaryCacheFolder != null;
			FilePath jsonPath;
			FilePath binPath;
			if (useCache)
			{
				// Files are named pass-i under folder/driver name/prefix, as .bin and .json.
				FilePath basePath = binaryCacheFolder.ChildPath(contextState.DriverName).ChildPath(prefix)
					.ChildPath(TextBuilder.CreateParser("pass-#").njh((long)i, NumberStyle.Plain));
				binPath = basePath.AppendToName(".bin");
				jsonPath = basePath.AppendToName(".json");
				try
				{
					ArrayBuilder metadata = ArrayBuilder.Load(jsonPath);
					int format = metadata.Get("binary-format").ToInt32(0);
					string cachedSourceHash = metadata.Get("source-hash").AsString(null);
					string cachedPlatformHash = metadata.Get("platform-hash").AsString(null);
					// A format of 0 or any hash mismatch skips the binary; a TinmanException falls
					// through to linking.
					if (format != 0 && cachedSourceHash == sourceHash.ToString() && cachedPlatformHash == platformHash.ToString())
					{
						ByteBuffer binary = PathExtensions.ReadAllBytes(binPath);
						program = LoadProgramBinary(format, binary);
						binary.Dispose();
					}
				}
				catch (TinmanException)
				{
				}
			}
			else
			{
				jsonPath = null;
				binPath = null;
			}
			// A loaded program is never written back to the cache.
			if (program < 0)
			{
				program = -program;
				useCache = false;
			}
			else
			{
				program = LinkProgram(program, i);
			}
			passPrograms.SetSlot(i, program);
			programsByHash.Put(sourceHash, program);
			ReadProgramTables(program);
			if (!useCache)
			{
				continue;
			}
			Pair<int, sbyte[]> compiled = GetProgramBinary(program);
			if (compiled.Second != null)
			{
				ArrayBuilder metadata = new ArrayBuilder();
				metadata.GetMember("binary-format", null).SetValue(compiled.First);
				metadata.GetMember("source-hash", null).SetValue(sourceHash.ToString());
				metadata.GetMember("platform-hash", null).SetValue(platformHash.ToString());
				ByteBuffer buffer = ByteBuffer.Wrap(compiled.Second, 0, -1);
				try
				{
					// Write failures of type ArchiveIoException are ignored; the program stays
					// usable.
					PathExtensions.WriteAllBytes(PathExtensions.CreateParentDirectory(binPath), buffer);
					metadata.Save(jsonPath);
				}
				catch (ArchiveIoException)
				{
				}
				buffer.Dispose();
			}
		}
		Defines = null;
		agdi = null;
		declaredAttributes = null;
	}
}
#pragma warning restore 1591
