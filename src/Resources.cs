using System;
using System.Collections.Generic;

#pragma warning disable 1591
internal abstract partial class GlContextState : GraphicsObject, IHolder2
{
	public override sealed bool HasPendingWork
	{
		get
		{
			return agbz > 0;
		}
	}

	public hga Context => agca;

	public override sealed bool ProcessPending()
	{
		// Pending work runs only if the context could be made current, and the context is released
		// afterwards.
		if (!agca.__n61a23fd1089f683c00b6f4b9("GLContext.Wait"))
		{
			return false;
		}
		bool result = base.ProcessPending();
		agca.__n78b255132c3d0cd65db1d638();
		return result;
	}

	protected override void ReleaseResources()
	{
		// Driver objects are deleted only when the context is current; otherwise the tables are
		// just dropped.
		bool isCurrent = agca.__n61a23fd1089f683c00b6f4b9("GLContext.DisposeResources");
		base.ReleaseResources();
		if (agcd != null)
		{
			if (isCurrent)
			{
				int[] akty = agcd.ValueArray;
				foreach (int programID in akty)
				{
					__n9f9767fb401b8433df569634(programID);
				}
			}
			agcd = null;
		}
		if (agcb != null)
		{
			if (isCurrent)
			{
				int[] akty2 = agcb.ValueArray;
				foreach (int frameBufferID in akty2)
				{
					__n08a43f7644fe880484e4ec96(frameBufferID);
				}
			}
			agcb = null;
		}
		if (isCurrent)
		{
			agca.__n78b255132c3d0cd65db1d638();
		}
		// The context is disposed last, after every program and framebuffer that depends on it.
		if (agca != null)
		{
			agca.Dispose();
			agca = null;
		}
	}

	protected sealed override bool TryValidateFormat(SurfaceFlags format)
	{
		try
		{
			// Probes the format by creating a 16x16 surface and disposing it; a GraphicsException
			// means the format is unsupported.
			__ncf56087467f1cbabb0362c46(16, 16, format, 0L, 1f, 0).Dispose();
			return true;
		}
		catch (GraphicsException)
		{
			return false;
		}
	}

	internal void CleanFrameBuffers(IContainerNode renderTarget)
	{
		bool isCurrent = agca.__n61a23fd1089f683c00b6f4b9("GLContext.FrameBufferCleanup");
		// Iterates over a copy of the keys because matching entries are removed from the table
		// during the loop.
		ResourceBindings[] aktx = agcb.FirstKeys.__n42825cb2f8ce69d3fd913986();
		for (int i = 0; i < aktx.Length; i++)
		{
			if (aktx[i].Contains(renderTarget))
			{
				int programID = agcb.Remove(aktx[i], 0);
				if (isCurrent)
				{
					__n08a43f7644fe880484e4ec96(programID);
				}
			}
		}
		if (isCurrent)
		{
			agca.__n78b255132c3d0cd65db1d638();
		}
	}

	/// <summary>
	/// The last key is cached so a repeated state skips the rebind; layouts are created lazily and
	/// stored per key.
	/// </summary>
	void SetPipelineState(PipelineStateKey key)
	{
		if (agcc.Equals(key))
		{
			return;
		}
		agcc = key;
		// Keys with this flag bind layout 0 and never enter the cache.
		if (key.apip)
		{
			__nf38be9a24a6402b294a1fa43(0);
			return;
		}
		int layout;
		if ((layout = agcd.GetValueOrDefault(key, 0)) == 0)
		{
			layout = __nc70693975a2b5b41a518002c(key.agcf, key.agch, key.agcg);
			agcd.Put(key, layout);
		}
		__nf38be9a24a6402b294a1fa43(layout);
	}

	internal void SetTargetView(Grid2<int> view)
	{
		SetPipelineState(new PipelineStateKey(agcc.agcf, view, agcc.agch));
	}

	internal void SetTargetFormat(int format)
	{
		SetPipelineState(new PipelineStateKey(agcc.agcf, agcc.agcg, format));
	}

	internal void CleanInputLayouts(IRenderGroup group, Grid2<int> view)
	{
		bool flag = agca.__n61a23fd1089f683c00b6f4b9("GLContext.InputLayoutCleanup");
		// Removes every cached layout that refers to the given group or view by reference; a null
		// argument matches nothing.
		PipelineStateKey[] akty = agcd.FirstKeys.__n42825cb2f8ce69d3fd913986();
		for (int i = 0; i < akty.Length; i++)
		{
			var key = akty[i];
			if ((group != null && (object)group == (object)key.agcf) || (view != null && (object)view == (object)key.agcg))
			{
				int programID = agcd.Remove(key, 0);
				if (flag)
				{
					__n9f9767fb401b8433df569634(programID);
				}
			}
		}
		if (flag)
		{
			agca.__n78b255132c3d0cd65db1d638();
		}
	}
}

internal abstract partial class EffectBase2<T0> : EffectCore<T0> where T0 : GraphicsObject2
{
	public int ParameterCount => agcz.anty;

	public override sealed void SetReferenceParameter(int parameter, int index, IGridBuffer value)
	{
		int pass;
		// A pass value of 0 or less means there is no active program, so the binding is ignored.
		if ((pass = agcv.yxa(activeShaderSet)) <= 0)
		{
			return;
		}
		int slot;
		if ((slot = agdd.yxi(parameter, pass)) >= 0)
		{
			EffectBase2<T0> effect = this;
			IReadable readable = value as IReadable;
			effect.__n5f4627d701b53d267427ee37(readable == null ? 0 : IntPtrExtensions.ToInt32(readable.ajef), slot);
		}
	}

	public override sealed void SetFloatParameter(int parameter, int index, float value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) >= 0)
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
		if ((parameter = agdm.yxi(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 4)) != null)
			{
				val.PutInt32(value);
			}
		}
	}

	public override sealed void SetMatrix3x2Parameter(int parameter, int index, Matrix4 value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		// This flag picks row-major order; otherwise the values are written transposed, one column
		// per slice.
		if (agdk.yxa(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.mdu);
				val.PutFloat(value.mdv);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 8)) != null)
			{
				val.PutFloat(value.mdw);
				val.PutFloat(value.mdx);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.mdu);
				val.PutFloat(value.mdw);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 8)) != null)
			{
				val.PutFloat(value.mdv);
				val.PutFloat(value.mdx);
			}
		}
	}

	public override sealed void SetMatrix3x3Parameter(int parameter, int index, AffineMatrix value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (agdk.yxa(parameter))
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

	public override sealed void SetMatrix3x4Parameter(int parameter, int index, BlendMode value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (agdk.yxa(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 12)) != null)
			{
				val.PutFloat(value.mgi);
				val.PutFloat(value.mgj);
				val.PutFloat(value.mgk);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 12)) != null)
			{
				val.PutFloat(value.mgm);
				val.PutFloat(value.mgn);
				val.PutFloat(value.mgo);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 12)) != null)
			{
				val.PutFloat(value.mgq);
				val.PutFloat(value.mgr);
				val.PutFloat(value.mgs);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 12)) != null)
			{
				val.PutFloat(value.mgu);
				val.PutFloat(value.mgv);
				val.PutFloat(value.mgw);
			}
		}
		else
		{
			// In column order a 3x4 matrix becomes three 16-byte columns instead of four 12-byte
			// rows.
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.mgi);
				val.PutFloat(value.mgm);
				val.PutFloat(value.mgq);
				val.PutFloat(value.mgu);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.mgj);
				val.PutFloat(value.mgn);
				val.PutFloat(value.mgr);
				val.PutFloat(value.mgv);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.mgk);
				val.PutFloat(value.mgo);
				val.PutFloat(value.mgs);
				val.PutFloat(value.mgw);
			}
		}
	}

	public override sealed void SetMatrix4x4Parameter(int parameter, int index, BlendMode value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) < 0)
		{
			return;
		}
		ByteBuffer val;
		if (agdk.yxa(parameter))
		{
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.mgi);
				val.PutFloat(value.mgj);
				val.PutFloat(value.mgk);
				val.PutFloat(value.mgl);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.mgm);
				val.PutFloat(value.mgn);
				val.PutFloat(value.mgo);
				val.PutFloat(value.mgp);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.mgq);
				val.PutFloat(value.mgr);
				val.PutFloat(value.mgs);
				val.PutFloat(value.mgt);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 16)) != null)
			{
				val.PutFloat(value.mgu);
				val.PutFloat(value.mgv);
				val.PutFloat(value.mgw);
				val.PutFloat(value.mgx);
			}
		}
		else
		{
			if ((val = GetParameterSlice(parameter, index, 0, 16)) != null)
			{
				val.PutFloat(value.mgi);
				val.PutFloat(value.mgm);
				val.PutFloat(value.mgq);
				val.PutFloat(value.mgu);
			}
			if ((val = GetParameterSlice(parameter, index, 1, 16)) != null)
			{
				val.PutFloat(value.mgj);
				val.PutFloat(value.mgn);
				val.PutFloat(value.mgr);
				val.PutFloat(value.mgv);
			}
			if ((val = GetParameterSlice(parameter, index, 2, 16)) != null)
			{
				val.PutFloat(value.mgk);
				val.PutFloat(value.mgo);
				val.PutFloat(value.mgs);
				val.PutFloat(value.mgw);
			}
			if ((val = GetParameterSlice(parameter, index, 3, 16)) != null)
			{
				val.PutFloat(value.mgl);
				val.PutFloat(value.mgp);
				val.PutFloat(value.mgt);
				val.PutFloat(value.mgx);
			}
		}
	}

	public override sealed void SetObjectParameter(int parameter, int index, IGridSlice value)
	{
		IReadable readable;
		if ((readable = value as IReadable) == null)
		{
			BindResource(parameter, index, 0, 0);
		}
		else
		{
			BindResource(parameter, index, IntPtrExtensions.ToInt32(readable.ajef), readable.Length);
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
			BindResource(parameter, index, IntPtrExtensions.ToInt32(readable.ajef), readable.Length);
		}
	}

	public override sealed void ClearParameter(int parameter, int index)
	{
		BindResource(parameter, index, 0, 0);
	}

	public override sealed bool IsResourceUsed(int parameter, int passIndex)
	{
		int pass;
		if ((pass = agcv.yxa(passIndex)) == 0)
		{
			return false;
		}
		int slot;
		if ((slot = agdm.yxi(parameter, 0)) != -1)
		{
			slot = agdf.yxa(slot).X;
			// Uniform parameters are checked against the block of the given pass; -1 means that
			// pass does not use it.
			return !(agcn.yxi(pass, slot) == -1);
		}
		if (agdm.yxi(parameter, pass) != -1)
		{
			return true;
		}
		if (agdd.yxi(parameter, pass) != -1)
		{
			return true;
		}
		return false;
	}

	public override sealed void SetVector2Parameter(int parameter, int index, Vector2f value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) >= 0)
		{
			ByteBuffer val;
			if ((val = GetParameterSlice(parameter, index, 0, 8)) != null)
			{
				val.PutFloat(value.mif);
				val.PutFloat(value.mig);
			}
		}
	}

	public override sealed void SetVector3Parameter(int parameter, int index, Vector32 value)
	{
		if ((parameter = agdm.yxi(parameter, 0)) >= 0)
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
		if ((parameter = agdm.yxi(parameter, 0)) >= 0)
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

	public virtual void UpdateRenderState(int phase)
	{
		// A negative phase resets the state, zero applies the difference from the current view,
		// and a positive phase turns off whatever is still enabled.
		if (phase < 0)
		{
			__n0aa503ece1697e7ab3e226fa();
			agcx = 0;
			agcy = 0;
		}
		else if (phase == 0)
		{
			FieldFlags current = source.GetView(activeShaderSet);
			// Re-enables flags that are new in the view, plus flags already tracked that were
			// marked for reapply.
			FieldFlags enabled = current & ~agcx;
			enabled |= agcx & agcy;
			FieldFlags disabled = ~current & agcx;
			agcx = current;
			agcy = 0;
			if (disabled != 0)
			{
				__n7306647141a14763c6ef0ad3(disabled, false);
			}
			if (enabled != 0)
			{
				__n7306647141a14763c6ef0ad3(enabled, true);
			}
		}
		else if (agcx != 0)
		{
			if (agcx != 0)
			{
				__n7306647141a14763c6ef0ad3(agcx, false);
			}
			agcx = 0;
		}
	}

	public void AssignSampler(string name, MaskFlags value)
	{
		AssignSamplerState(name, ResolveResourceSlot(value));
	}

	/// <summary>
	/// Throws if no pass declares a texture with this name; the sampler is bound to every unit the
	/// texture uses.
	/// </summary>
	public void AssignSamplerState(string name, int sampler)
	{
		bool flag = false;
		CompilePasses();
		for (int i = 0; i < agcv.anty; i++)
		{
			int pass = agcv.yxa(i);
			int resource;
			if ((resource = ((IPairCollection<string, int>)agdj).GetValueOrDefault(ScopedName(name, pass), -1)) >= 0)
			{
				flag = true;
				int[] array = agcp.yxi(pass, resource);
				foreach (int unit in array)
				{
					agck.yxi(pass, unit, agcz.yxa(sampler));
				}
			}
		}
		if (!flag)
		{
			throw GraphicsException.Create("GLEffect.SamplerStateAssign", TextBuilder.Concat("No such texture resource: ", name));
		}
	}

	public int AddBuffer([Borrowed] int value)
	{
		// The new buffer goes at the end, so its index equals the count before the add.
		int anty = agcz.anty;
		agcz.yxa(anty, value);
		return anty;
	}

	[Configure]
	public int ResolveResourceSlot(MaskFlags value)
	{
		int key = (int)value;
		int slot;
		// Samplers are deduplicated per flag value, so each distinct value creates only one
		// object.
		if ((slot = agde.GetValueOrDefault(key, -1)) < 0)
		{
			slot = __nb38e51c4cd45620eb71bc116();
			__nea936626896908c1e54d8b7a(slot, value);
			slot = AddBuffer(slot);
			agde.Put(key, slot);
		}
		return slot;
	}

	public void DeclareVertexAttribute(string name, int location, Direction2 semantic, int start = 0, int count = 1)
	{
		if (agdo.ContainsKey(name))
		{
			throw GraphicsException.Create("GLEffect.VertexAttributeDeclare", TextBuilder.Concat("Vertex attribute has already been declared: ", name));
		}
		foreach (KeyValuePair2<string, IntVector4> item in agdo)
		{
			IntVector4 pip = item.pip;
			// Two attributes conflict when they share a semantic and their index ranges [start,
			// start+count) overlap.
			if ((int)semantic == pip.Y && Point.may(start, start + count).__n9349bf43b72f1b7fd866a7d4(Point.may(pip.Z, pip.Z + pip.W)))
			{
				throw GraphicsException.Create("GLEffect.VertexAttributeDeclare", TextBuilder.CreateEncoder("Vertex attributes have conflicting semantics: #, #").nji(name, (TextEscaper)null).njh(item.pio, (TextEscaper)null));
			}
		}
		agdo.Put(name, new IntVector4(location, (int)semantic, start, count));
	}

	protected virtual string CacheKeyPrefix => null;

	protected override void ReleaseResources()
	{
		// The context is read before agcr is cleared below, because agcr is needed to make the
		// context current.
		var context = agcr.Context;
		bool isCurrent = context.__n61a23fd1089f683c00b6f4b9("GLEffect.DisposeResources");
		if (agcr != null)
		{
			agcr.CleanInputLayouts(null, agdn);
			agcr = null;
		}
		if (agcv != null)
		{
			if (isCurrent)
			{
				for (int i = 0; i < shaderSetCount; i++)
				{
					__n10752c14d0da815c9c97bbac(agcv.yxa(i));
				}
			}
			agcv = null;
		}
		if (agcz != null)
		{
			if (isCurrent)
			{
				for (int j = 0; j < ParameterCount; j++)
				{
					__n6d2c6b9d10e2e08100fe5602(agcz.yxa(j));
				}
			}
			agcz = null;
		}
		if (agcl != null)
		{
			if (isCurrent)
			{
				for (int k = 0; k < shaderCount; k++)
				{
					__nf5d5ccbafdec0f505641d4ab(agcl.yxa(k));
				}
			}
			agcl = null;
		}
		if (agdg != null)
		{
			for (int l = 0; l < agdg.anty; l++)
			{
				DisposableHelper<ByteBuffer>.DisposeOne(agdg.yxa(l));
			}
			agdg = null;
		}
		if (agco != null)
		{
			if (isCurrent)
			{
				for (int m = 0; m < agco.anty; m++)
				{
					__nee3c6023ed5531628196e9b2(agco.yxa(m));
				}
			}
			agco = null;
		}
		if (isCurrent)
		{
			context.__n78b255132c3d0cd65db1d638();
		}
		agcq = null;
		agcr = null;
		agct = null;
		agcu = null;
		agck = null;
		agda = null;
		agcm = null;
		agdb = null;
		agdc = null;
		agdd = null;
		agde = null;
		agdf = null;
		agcn = null;
		agdh = null;
		agdi = null;
		agdj = null;
		agdk = null;
		agdl = null;
		agdm = null;
		agcp = null;
		agdn = null;
		agdo = null;
		base.ReleaseResources();
	}

	protected sealed override void UploadChangedParameters()
	{
		source.__n54c9847dada28a3798a84517(this, false);
		FlushBuffers();
	}

	protected override void PrepareFirstPass()
	{
		agcs = 0;
		agcr.SetTargetView(agdn);
		UpdateRenderState(-1);
	}

	protected sealed override ILogSink CreateInstance()
	{
		return new EffectInstance<T0>(this);
	}

	protected sealed override int NextPassIndex(int shaderBlendState)
	{
		// Chain of pass states: -1 goes to 7, 4, 5, 2, 1, and -3 goes to 6, 3, 1; -1 is the end of
		// a chain.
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

	protected override void OnDeactivate()
	{
		if (agcs != 0)
		{
			agcs = 0;
			__ne0c747bb814b3de31f5a388a(0);
			agcr.SetTargetFormat(0);
		}
		agcr.SetTargetView(null);
		UpdateRenderState(1);
	}

	protected sealed override void DeclareParameter(int parameter, LayerKind kind, string name, int arraySize)
	{
		CompilePasses();
		int slot;
		if ((slot = ((IPairCollection<string, int>)agdj).GetValueOrDefault(name, -1)) >= 0)
		{
			// The stored array size is at least 1, so a scalar declared with arraySize 0 matches a
			// stored size of 1.
			if (MathUtil.lxh(1, arraySize) != agdl.yxa(slot).X)
			{
				throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Mismatching parameter array size: ", name));
			}
			if ((int)kind != agdl.yxa(slot).W)
			{
				throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Mismatching parameter type: ", name));
			}
			agdm.yxi(parameter, 0, slot);
		}
		else
		{
			if ((slot = ((IPairCollection<string, int>)agdc).GetValueOrDefault(name, -1)) >= 0)
			{
				if (arraySize != 0)
				{
					throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("Buffer arrays are not supported: ", name));
				}
				for (int i = 0; i < agcv.anty; i++)
				{
					int pass;
					if ((pass = agcv.yxa(i)) != 0)
					{
						int binding;
						if ((binding = agcm.yxi(pass, slot)) >= 0)
						{
							agdd.yxi(parameter, pass, binding);
						}
					}
				}
			}
			else
			{
				bool flag = false;
				for (int j = 0; j < agcv.anty; j++)
				{
					int pass;
					if ((pass = agcv.yxa(j)) != 0)
					{
						int value;
						// Parameters local to a pass are looked up by name and pass, for example
						// "color.3" for pass 3.
						if ((value = ((IPairCollection<string, int>)agdj).GetValueOrDefault(ScopedName(name, pass), -1)) >= 0)
						{
							agdm.yxi(parameter, pass, value);
							flag = true;
						}
					}
				}
				if (!flag)
				{
					throw GraphicsException.Create("GLEffect.DoParameterDeclare", TextBuilder.Concat("No such parameter: ", name));
				}
			}
		}
	}

	protected sealed override void BeginPass()
	{
		int pass = agcv.yxa(activeShaderSet);
		if (pass != agcs)
		{
			// The program and target format are rebound only when the pass changes; the argument
			// tells whether the pass was switched.
			__ne0c747bb814b3de31f5a388a(agcs = pass);
			agcr.SetTargetFormat(pass);
			source.__n54c9847dada28a3798a84517(this, true);
		}
		else
		{
			source.__n54c9847dada28a3798a84517(this, false);
		}
		FlushBuffers();
		UpdateRenderState(0);
	}

	protected sealed override void EndPass()
	{
	}

	protected sealed override void CreateShader(int stage, int shader, FilePath path)
	{
		int type;
		if ((type = __nbf581319326c8d5ee91c21ea(stage)) == 0)
		{
			throw GraphicsException.Create("GLEffect.DoShaderCreate", TextBuilder.CreateParser("Unsupported shader type: #").njh(path.ajnw, (TextEscaper)null));
		}
		ShaderImporter importer = new ShaderImporter();
		ArrayList<string> sources = new ArrayList<string>(1);
		sources.Add(importer.ahtf(path, agcq));
		agcl.yxa(shader, __nd0cbf50388715d8b078512d0(type, sources.Items, path));
		agda.yxa(shader, Guid128.kyu((IEnumerable<string>)sources));
	}

	[Hook]
	protected virtual Pair<int, sbyte[]> __nd7f125a072fdfe6c729c513a(int program)
	{
		return Pair<int, sbyte[]>.Create(0, null);
	}

	[Hook]
	protected virtual int __nd7f125a072fdfe6c729c513a(int format, ByteBuffer binary)
	{
		return 0;
	}

	[HotPath]
	static string ScopedName(string name, int pass)
	{
		return TextBuilder.CreateEncoder("#.#").nji(name, (TextEscaper)null)
			.njh((long)pass, default(NumberStyle));
	}

	void FlushBuffers()
	{
		bool flag = false;
		// Only buffers with a non-empty dirty range are uploaded, and each range is cleared before
		// the upload.
		for (int i = 0; i < agdg.anty; i++)
		{
			Point range = agdh.yxa(i);
			if (!range.ajjg)
			{
				flag = true;
				agdh.yxa(i, Point.man);
				__nd2422a4b71d4dd837f7b0569(agco.yxa(i), agdg.yxa(i).SetWindow(range.mat, range.ajjh));
			}
		}
		if (flag)
		{
			// A final call with 0 runs only after at least one upload.
			__nd2422a4b71d4dd837f7b0569(0, null);
		}
	}

	void BindResource(int parameter, int index, int handle, int length)
	{
		int pass;
		if ((pass = agcv.yxa(activeShaderSet)) <= 0)
		{
			return;
		}
		int slot;
		if ((slot = agdm.yxi(parameter, pass)) < 0)
		{
			return;
		}
		int[] array;
		if ((array = agcp.yxi(pass, slot)) == null)
		{
			return;
		}
		if (index < 0 || index >= array.Length)
		{
			return;
		}
		int unit = array[index];
		__n5653afab787a1f1532a5cd7f(unit, handle, length);
	}

	ByteBuffer GetParameterSlice(int parameter, int index, int row, int size)
	{
		IntVector4 layout = agdl.yxa(parameter);
		// Returns null when the index, row or element size does not fit the declared layout, so
		// mistyped setters do nothing.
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
		IntVector4 location = agdf.yxa(parameter);
		ByteBuffer val;
		if ((val = agdg.yxa(location.X)) == null)
		{
			return null;
		}
		// Offset is base + stride*index + rowStride*row; for example base 16, stride 64, index 2,
		// row stride 16, row 1 gives 160.
		int offset = location.Y + location.Z * index + location.W * row;
		Point range = Point.may(offset, offset + size);
		// Widens the buffer's dirty range so FlushBuffers uploads these bytes.
		agdh.yxa(location.X, agdh.yxa(location.X).__n0c20219ffcc6d3c93d219727(range));
		return val.SetWindow(offset, size);
	}

	Guid128 ComputeSourceHash(int pass)
	{
		IIndexedList<string> hashes = new ArrayList<string>(12);
		for (int i = 0; i < shaderTypeCount; i++)
		{
			int shader;
			if ((shader = GetShaderIndex(pass, i)) < 0)
			{
				// Stages without a shader hash as "-", so different stage layouts give different
				// hashes.
				hashes.Add("-");
			}
			else
			{
				hashes.Add(agda.yxa(shader).ToString());
			}
		}
		return Guid128.kyu((IEnumerable<string>)hashes);
	}

	void CompilePasses()
	{
		if (agcw)
		{
			return;
		}
		CreateShaders(0);
		agcw = true;
		string text = CacheKeyPrefix;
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
			// Passes with identical shader sources share one program.
			if ((program = ((IPairCollection<Guid128, int>)agcu).GetValueOrDefault(sourceHash, -1)) >= 0)
			{
				agcv.yxa(i, program);
				continue;
			}
			platformHash = Guid128.kyu((IEnumerable<string>)ArrayUtil2<string>.pgb(__n96acb02e1729d91d43523264()));
			program = 0;
			bool flag = text != null && agct != null;
			FilePath jsonPath;
			FilePath binPath;
			if (flag)
			{
				FilePath basePath = agct.apuo(agcr.anpr).apuo(text)
					.apuo(TextBuilder.CreateParser("pass-#").njh((long)i, NumberStyle.Plain));
				binPath = basePath.apup(".bin");
				jsonPath = basePath.apup(".json");
				try
				{
					ArrayBuilder metadata = ArrayBuilder.nke(jsonPath);
					int format = metadata.__n9cc172b43c50670f45051a06("binary-format").__n2339ce7aa8846fd6ca39e4ef(0);
					string text2 = metadata.__n9cc172b43c50670f45051a06("source-hash").__n3347701ac0437756b274e854(null);
					string text3 = metadata.__n9cc172b43c50670f45051a06("platform-hash").__n3347701ac0437756b274e854(null);
					// The cached binary is used only when its format is nonzero and both the
					// source hash and the platform hash match.
					if (format != 0 && text2 == sourceHash.ToString() && text3 == platformHash.ToString())
					{
						ByteBuffer binary = PathExtensions.ReadAllBytes(binPath);
						program = __nd7f125a072fdfe6c729c513a(format, binary);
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
			// A negative result marks a program loaded from the cache; it is made positive and not
			// written back.
			if (program < 0)
			{
				program = -program;
				flag = false;
			}
			else
			{
				program = __n3ee25552f53747067f91f30f(program, i);
			}
			agcv.yxa(i, program);
			agcu.Put(sourceHash, program);
			__nab07263c407c0a40810b9306(program);
			// Only newly compiled programs are cached, and only when a prefix and a cache
			// directory both exist.
			if (!flag)
			{
				continue;
			}
			Pair<int, sbyte[]> compiled = __nd7f125a072fdfe6c729c513a(program);
			if (compiled.Second != null)
			{
				ArrayBuilder metadata = new ArrayBuilder();
				metadata.nke("binary-format", (string)null).nkh(compiled.First);
				metadata.nke("source-hash", (string)null).apwo(sourceHash.ToString());
				metadata.nke("platform-hash", (string)null).apwo(platformHash.ToString());
				ByteBuffer buffer = ByteBuffer.Wrap(compiled.Second, 0, -1);
				try
				{
					// The binary is written before the metadata, so incomplete metadata never
					// points at a missing binary.
					PathExtensions.WriteAllBytes(PathExtensions.CreateParentDirectory(binPath), buffer);
					metadata.__ncb3fcfc27d041694646bf388(jsonPath);
				}
				catch (ArchiveIoException)
				{
				}
				buffer.Dispose();
			}
		}
		agcq = null;
		agdi = null;
		agdo = null;
	}
}
#pragma warning restore 1591
