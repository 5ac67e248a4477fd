abstract partial class EffectBase<T0, T1, T2, T3, T4> : EffectCore<T0> where T0 : GraphicsObject2 where T1 : class where T2 : class where T3 : class where T4 : class
{
	/// <summary>
	/// Each count is the number of ids handed out so far by the matching Add or Allocate method, so
	/// valid ids run from 0 to count - 1; ReportUnusedResources walks exactly these ranges.
	/// </summary>
	public int BlendStateCount => blendStateCount;

	public int ConstantBufferCount => constantBufferCount;

	public int DepthStencilStateCount => depthStencilStateCount;

	public int RasterizerStateCount => rasterizerStateCount;

	public int SamplerStateCount => samplerStateCount;

	public int ShaderResourceCount => shaderResourceCount;

	public int UnorderedAccessCount => unorderedAccessCount;

	/// <summary>
	/// Finds or creates the blend state for key, records it in slot index, and returns the id so
	/// one state object can serve several slots.
	/// </summary>
	public int SetBlendState(FieldFlags key, int index)
	{
		int id = GetBlendStateIndex(key);
		StoreBlendState(id, index);
		return id;
	}

	public void StoreBlendState(int id, int index)
	{
		// Recording the id here is what stops ReportUnusedResources from warning about this blend
		// state, since that check is blendStateSlots.Contains(id).
		blendStateSlots.Set(index, id);
	}

	public int GetBlendStateIndex(FieldFlags key)
	{
		// Category 0 keeps blend keys apart from the other state kinds in the shared stateIndices
		// map: key 7 gives 35 here, 36 for depth/stencil, 37 for rasterizer and 38 for samplers.
		int stateKey = MakeStateKey((int)key, 0);
		int id;
		// -1 marks a key not yet cached. The first request builds a declaration from default(T1)
		// and caches the new id, so each distinct key creates at most one blend state.
		if ((id = stateIndices.GetValueOrDefault(stateKey, -1)) < 0)
		{
			id = AddBlendState(CreateBlendStateDeclaration(key, default(T1)));
			stateIndices.Put(stateKey, id);
		}
		return id;
	}

	public int AddBlendState(T1 declaration)
	{
		// Post-increment keeps ids dense from 0, and CreateBlendState sees the id before any
		// caller does.
		int id = blendStateCount++;
		CreateBlendState(id, declaration);
		return id;
	}

	public void BindConstantBuffer(int id, int index, int size)
	{
		// The third argument carries the shader's binding slot (see AssignConstantBuffer). Column
		// 0 of slotCounts keeps one more than the highest slot seen for this shader type, so slots
		// 0 and 3 give a count of 4, which BeginPass then walks.
		int shaderType = GetShaderType(index);
		constantBufferSlots.Set(index, size, id);
		slotCounts.Set(shaderType, 0, MathUtil.Max(size + 1, slotCounts.Get(shaderType, 0)));
	}

	public int AddConstantBuffer(int size)
	{
		int id = constantBufferCount++;
		// The device buffer is rounded up to a multiple of 16 bytes (20 becomes 32, 16 stays 16),
		// while the CPU-side copy keeps the reflected size.
		CreateConstantBuffer(id, (size + 15) / 16 * 16);
		ByteBuffer value = ByteBuffer.Allocate(size);
		constantBufferData.Set(id, value);
		return id;
	}

	public void AssignConstantBuffer(string name)
	{
		// Only buffers found by CreateShader can be assigned. Setting buffer.Index is what
		// DeclareParameter later checks, so this must run before parameters inside the buffer are
		// declared.
		ConstantBuffer buffer = ((IPairCollection<string, ConstantBuffer>)constantBuffers).GetValueOrDefault(name, null);
		if (buffer == null)
		{
			throw GraphicsException.Create("DirectXEffect.ConstantBufferDeclare", string.Concat("No such constant buffer: ", name));
		}
		buffer.Index = AddConstantBuffer(buffer.TotalSize);
		// Null reflection entries are shader indices without a shader and are skipped. Each shader
		// that declares the buffer binds the same id at its own binding point.
		for (int i = 0; i < reflections.Count; i++)
		{
			ShaderReflection reflection = reflections.Get(i);
			if (reflection != null)
			{
				ResourceBinding binding = reflection.FindBinding(name);
				if (binding != null)
				{
					BindConstantBuffer(buffer.Index, i, binding.BindingPoint);
				}
			}
		}
	}

	public int SetDepthStencilState(FieldFlags key, int index)
	{
		int id = GetDepthStencilStateIndex(key);
		StoreDepthStencilState(id, index);
		return id;
	}

	public void StoreDepthStencilState(int id, int index)
	{
		depthStencilStateSlots.Set(index, id);
	}

	public int GetDepthStencilStateIndex(FieldFlags key)
	{
		int stateKey = MakeStateKey((int)key, 1);
		int id;
		if ((id = stateIndices.GetValueOrDefault(stateKey, -1)) < 0)
		{
			id = AddDepthStencilState(CreateDepthStencilStateDeclaration(key, default(T2)));
			stateIndices.Put(stateKey, id);
		}
		return id;
	}

	public int AddDepthStencilState(T2 declaration)
	{
		int id = depthStencilStateCount++;
		CreateDepthStencilState(id, declaration);
		return id;
	}

	public sealed override void SetReferenceParameter(int id, int shader_type, IGridBuffer parameter)
	{
		// An id of -1 stands for an absent parameter and is ignored by every setter below.
		if (id == -1)
		{
			return;
		}
		int index;
		// A parameter may hold both a shader-resource range and an unordered-access range; each
		// range that covers shader_type gets the buffer bound.
		if ((index = GetConstantIndex(id, shader_type)) >= 0)
		{
			BindResource(index, parameter);
		}
		if ((index = GetResourceIndex(id, shader_type)) >= 0)
		{
			BindUnorderedAccessResource(index, parameter);
		}
	}

	public sealed override void SetFloatParameter(int id, int shader_type, float parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		// GetParameterBuffer returns null when the parameter is not in a constant buffer, when 4
		// bytes exceed its element stride, or when shader_type is past its element count; the
		// write is then dropped without error.
		if ((buffer = GetParameterBuffer(id, shader_type, 4)) != null)
		{
			buffer.PutFloat(parameter);
		}
	}

	public sealed override void SetIntParameter(int id, int shader_type, int parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		if ((buffer = GetParameterBuffer(id, shader_type, 4)) != null)
		{
			buffer.PutInt32(parameter);
		}
	}

	public sealed override void SetMatrix3x2Parameter(int id, int shader_type, Matrix4 parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		if ((buffer = GetParameterBuffer(id, shader_type, 24)) != null)
		{
			// The rowMajorParameters flag comes from DeclareParameter. Either way six floats (24
			// bytes) are written: two values, two zero pads to reach the next 16-byte boundary,
			// then two more. The column-major branch writes the transpose.
			if (rowMajorParameters.Get(id))
			{
				buffer.PutFloat(parameter.M00);
				buffer.PutFloat(parameter.M01);
				buffer.PutFloat(0f);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M10);
				buffer.PutFloat(parameter.M11);
			}
			else
			{
				buffer.PutFloat(parameter.M00);
				buffer.PutFloat(parameter.M10);
				buffer.PutFloat(0f);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M01);
				buffer.PutFloat(parameter.M11);
			}
		}
	}

	public sealed override void SetMatrix3x3Parameter(int id, int shader_type, AffineMatrix parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		// 44 bytes are three 3-float rows, the first two padded to 16 bytes and the last left
		// unpadded (16 + 16 + 12).
		if ((buffer = GetParameterBuffer(id, shader_type, 44)) != null)
		{
			if (rowMajorParameters.Get(id))
			{
				buffer.PutFloat(parameter.M00);
				buffer.PutFloat(parameter.M01);
				buffer.PutFloat(parameter.M02);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M10);
				buffer.PutFloat(parameter.M11);
				buffer.PutFloat(parameter.M12);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M20);
				buffer.PutFloat(parameter.M21);
				buffer.PutFloat(parameter.M22);
			}
			else
			{
				buffer.PutFloat(parameter.M00);
				buffer.PutFloat(parameter.M10);
				buffer.PutFloat(parameter.M20);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M01);
				buffer.PutFloat(parameter.M11);
				buffer.PutFloat(parameter.M21);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M02);
				buffer.PutFloat(parameter.M12);
				buffer.PutFloat(parameter.M22);
			}
		}
	}

	public sealed override void SetMatrix3x4Parameter(int id, int shader_type, BlendMode parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		// The size needed depends on the layout: column-major writes four 3-float columns, the
		// first three padded (60 bytes), while row-major writes three full 4-float rows (48 bytes)
		// with no padding.
		if (!rowMajorParameters.Get(id))
		{
			if ((buffer = GetParameterBuffer(id, shader_type, 60)) != null)
			{
				buffer.PutFloat(parameter.M11);
				buffer.PutFloat(parameter.M21);
				buffer.PutFloat(parameter.M31);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M12);
				buffer.PutFloat(parameter.M22);
				buffer.PutFloat(parameter.M32);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M13);
				buffer.PutFloat(parameter.M23);
				buffer.PutFloat(parameter.M33);
				buffer.PutFloat(0f);
				buffer.PutFloat(parameter.M14);
				buffer.PutFloat(parameter.M24);
				buffer.PutFloat(parameter.M34);
			}
		}
		else if ((buffer = GetParameterBuffer(id, shader_type, 48)) != null)
		{
			buffer.PutFloat(parameter.M11);
			buffer.PutFloat(parameter.M12);
			buffer.PutFloat(parameter.M13);
			buffer.PutFloat(parameter.M14);
			buffer.PutFloat(parameter.M21);
			buffer.PutFloat(parameter.M22);
			buffer.PutFloat(parameter.M23);
			buffer.PutFloat(parameter.M24);
			buffer.PutFloat(parameter.M31);
			buffer.PutFloat(parameter.M32);
			buffer.PutFloat(parameter.M33);
			buffer.PutFloat(parameter.M34);
		}
	}

	public sealed override void SetMatrix4x4Parameter(int id, int shader_type, BlendMode parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		// A 4x4 matrix fills four full 16-byte registers, so no padding is needed; the
		// column-major branch writes the transpose.
		if ((buffer = GetParameterBuffer(id, shader_type, 64)) != null)
		{
			if (rowMajorParameters.Get(id))
			{
				buffer.PutFloat(parameter.M11);
				buffer.PutFloat(parameter.M12);
				buffer.PutFloat(parameter.M13);
				buffer.PutFloat(parameter.M14);
				buffer.PutFloat(parameter.M21);
				buffer.PutFloat(parameter.M22);
				buffer.PutFloat(parameter.M23);
				buffer.PutFloat(parameter.M24);
				buffer.PutFloat(parameter.M31);
				buffer.PutFloat(parameter.M32);
				buffer.PutFloat(parameter.M33);
				buffer.PutFloat(parameter.M34);
				buffer.PutFloat(parameter.M41);
				buffer.PutFloat(parameter.M42);
				buffer.PutFloat(parameter.M43);
				buffer.PutFloat(parameter.M44);
			}
			else
			{
				buffer.PutFloat(parameter.M11);
				buffer.PutFloat(parameter.M21);
				buffer.PutFloat(parameter.M31);
				buffer.PutFloat(parameter.M41);
				buffer.PutFloat(parameter.M12);
				buffer.PutFloat(parameter.M22);
				buffer.PutFloat(parameter.M32);
				buffer.PutFloat(parameter.M42);
				buffer.PutFloat(parameter.M13);
				buffer.PutFloat(parameter.M23);
				buffer.PutFloat(parameter.M33);
				buffer.PutFloat(parameter.M43);
				buffer.PutFloat(parameter.M14);
				buffer.PutFloat(parameter.M24);
				buffer.PutFloat(parameter.M34);
				buffer.PutFloat(parameter.M44);
			}
		}
	}

	public sealed override void SetObjectParameter(int id, int shader_type, IGridSlice texture)
	{
		if (id == -1)
		{
			return;
		}
		int index;
		// Only the shader-resource range is used here; unlike SetReferenceParameter, nothing is
		// bound through the unordered-access range.
		if ((index = GetConstantIndex(id, shader_type)) >= 0)
		{
			BindResource(index, texture);
		}
	}

	public sealed override void SetObjectParameter(int id, int shader_type, IRasterNode uav)
	{
		if (id == -1)
		{
			return;
		}
		int index;
		if ((index = GetConstantIndex(id, shader_type)) >= 0)
		{
			BindResource(index, uav);
		}
	}

	public sealed override void ClearParameter(int id, int shader_type)
	{
		if (id == -1)
		{
			return;
		}
		int index;
		// Only the shader-resource slot is unbound; any unordered-access binding of the parameter
		// is left in place.
		if ((index = GetConstantIndex(id, shader_type)) >= 0)
		{
			UnbindResource(index);
		}
	}

	public sealed override bool IsResourceUsed(int id, int shader_set)
	{
		// An id without a parameter counts as unused. Otherwise the result is true if any shader
		// in the set has a constant-buffer variable with the parameter's name, or a same-named
		// resource binding already given a slot by AssignShaderResource or AssignUnorderedAccess.
		ShaderBinding parameter = GetParameter(id);
		if (parameter == null)
		{
			return false;
		}
		for (int i = 0; i < base.ShaderTypeCount; i++)
		{
			// A negative index means the set has no shader of this type.
			int index = GetShaderIndex(shader_set, i);
			if (index < 0)
			{
				continue;
			}
			ShaderReflection reflection = reflections.Get(index);
			if (reflection == null)
			{
				continue;
			}
			for (int j = 0; j < reflection.ConstantBuffers.Length; j++)
			{
				ConstantBuffer buffer = reflection.ConstantBuffers.GetAt(j);
				for (int k = 0; k < buffer.Variables.Length; k++)
				{
					ShaderVariable variable = buffer.Variables.GetAt(k);
					if (parameter.name == variable.Name)
					{
						return true;
					}
				}
			}
			for (int l = 0; l < reflection.ResourceBindings.Length; l++)
			{
				ResourceBinding binding = reflection.ResourceBindings.GetAt(l);
				if (parameter.name == binding.Name && (binding.StartSlot >= 0 || binding.UsageFlags >= 0))
				{
					return true;
				}
			}
		}
		return false;
	}

	public sealed override void SetVector2Parameter(int id, int shader_type, Vector2f parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		// Vectors take 8, 12 and 16 bytes. GetParameterBuffer refuses any value larger than the
		// element stride.
		if ((buffer = GetParameterBuffer(id, shader_type, 8)) != null)
		{
			buffer.PutFloat(parameter.X);
			buffer.PutFloat(parameter.Y);
		}
	}

	public sealed override void SetVector3Parameter(int id, int shader_type, Vector32 parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		if ((buffer = GetParameterBuffer(id, shader_type, 12)) != null)
		{
			buffer.PutFloat(parameter.X);
			buffer.PutFloat(parameter.Y);
			buffer.PutFloat(parameter.Z);
		}
	}

	public sealed override void SetVector4Parameter(int id, int shader_type, FloatVector4 parameter)
	{
		if (id == -1)
		{
			return;
		}
		ByteBuffer buffer;
		if ((buffer = GetParameterBuffer(id, shader_type, 16)) != null)
		{
			buffer.PutFloat(parameter.X);
			buffer.PutFloat(parameter.Y);
			buffer.PutFloat(parameter.Z);
			buffer.PutFloat(parameter.W);
		}
	}

	public int SetRasterizerState(FieldFlags key, int index)
	{
		int id = GetRasterizerStateIndex(key);
		StoreRasterizerState(id, index);
		return id;
	}

	public void StoreRasterizerState(int id, int index)
	{
		rasterizerStateSlots.Set(index, id);
	}

	public int GetRasterizerStateIndex(FieldFlags key)
	{
		int stateKey = MakeStateKey((int)key, 2);
		int id;
		if ((id = stateIndices.GetValueOrDefault(stateKey, -1)) < 0)
		{
			id = AddRasterizerState(CreateRasterizerStateDeclaration(key, default(T3)));
			stateIndices.Put(stateKey, id);
		}
		return id;
	}

	public int AddRasterizerState(T3 declaration)
	{
		int id = rasterizerStateCount++;
		CreateRasterizerState(id, declaration);
		return id;
	}

	public void SetAllStates(FieldFlags key, int index)
	{
		// The same key is used for all three kinds, but MakeStateKey caches each kind separately,
		// so three state objects may result.
		SetBlendState(key, index);
		SetDepthStencilState(key, index);
		SetRasterizerState(key, index);
	}

	public void BindSamplerState(int id, int index, int size)
	{
		int shaderType = GetShaderType(index);
		samplerStateSlots.Set(index, size, id);
		// Column 1 of slotCounts holds the sampler slot count per shader type, which BeginPass
		// walks.
		slotCounts.Set(shaderType, 1, MathUtil.Max(size + 1, slotCounts.Get(shaderType, 1)));
	}

	public int AssignSamplerState(MaskFlags key, string name)
	{
		// Finds or creates the sampler for key and binds it in every shader that declares name;
		// the call throws if none does.
		int id = GetSamplerStateIndex(key);
		BindSamplerStates(id, name);
		return id;
	}

	public void BindSamplerStates(int id, string name)
	{
		bool found = false;
		for (int i = 0; i < reflections.Count; i++)
		{
			ShaderReflection reflection = reflections.Get(i);
			if (reflection == null)
			{
				continue;
			}
			ResourceBinding binding = reflection.FindBinding(name);
			if (binding != null)
			{
				// Element j of an array binding gets id + j at slot BindingPoint + j, so BindCount
				// 2 at point 3 binds id at slot 3 and id + 1 at slot 4.
				for (int j = 0; j < binding.BindCount; j++)
				{
					BindSamplerState(id + j, i, binding.BindingPoint + j);
				}
				found = true;
			}
		}
		if (!found)
		{
			throw GraphicsException.Create("DirectXEffect.SamplerStateAssign", string.Concat("No such sampler state: ", name));
		}
	}

	public int GetSamplerStateIndex(MaskFlags key)
	{
		int stateKey = MakeStateKey((int)key, 3);
		int id;
		if ((id = stateIndices.GetValueOrDefault(stateKey, -1)) < 0)
		{
			id = AddSamplerState(CreateSamplerStateDeclaration(key, default(T4)));
			stateIndices.Put(stateKey, id);
		}
		return id;
	}

	public int AddSamplerState(T4 declaration)
	{
		int id = samplerStateCount++;
		CreateSamplerState(id, declaration);
		return id;
	}

	public void BindShaderResource(int id, int index, int size)
	{
		int shaderType = GetShaderType(index);
		// The reflection at index is used without a null check, so it must exist.
		// AssignShaderResource only calls this for non-null reflections.
		IReadOnlyList<ResourceBinding> bindings = reflections.Get(index).ResourceBindings;
		for (int i = 0; i < bindings.Length; i++)
		{
			ResourceBinding binding = bindings.GetAt(i);
			// Only bindings whose Kind is 2 are considered, the same kind CountResourceSlots
			// requires for textures.
			if (binding.Kind != 2)
			{
				continue;
			}
			// offset is the slot's position within this binding. With BindingPoint 2 and BindCount
			// 3, slot 3 gives offset 1 and is covered, while slot 5 gives offset 3 and is not.
			int offset = size - binding.BindingPoint;
			if (offset >= 0 && offset < binding.BindCount)
			{
				int kind;
				if (binding.MatchesResourceType(LayerKind.Texture2D))
				{
					// Codes 1 to 5 stand for Texture2D, its array form, TextureCube, its array
					// form, and Texture3D; any other type throws.
					kind = (binding.IsArray ? 2 : 1);
				}
				else if (binding.MatchesResourceType(LayerKind.TextureCube))
				{
					kind = (binding.IsArray ? 4 : 3);
				}
				else
				{
					if (!binding.MatchesResourceType(LayerKind.Texture3D))
					{
						throw GraphicsException.Create("DirectXEffect.ShaderResourceAssign", TextBuilder.CreateParser("Unknown shader resource type: #").End(binding));
					}
					kind = 5;
				}
				// 0 means no kind has been recorded for this id yet. After the first shader
				// records one, every later shader binding the same id must agree, or the call
				// throws.
				int previous = shaderResourceKinds.Get(id);
				if (previous > 0 && previous != kind)
				{
					throw GraphicsException.Create("DirectXEffect.ShaderResourceAssign", TextBuilder.CreateParser("Inconsistent shader resource type: #").End(binding));
				}
				shaderResourceKinds.Set(id, kind);
			}
		}
		// The stored order is shader index, then id, with the slot as value; ReportUnusedResources
		// reads it back as Get(shader, id) >= 0.
		shaderResourceSlots.Set(index, id, size);
		slotCounts.Set(shaderType, 2, MathUtil.Max(size + 1, slotCounts.Get(shaderType, 2)));
	}

	public int AllocateShaderResource()
	{
		return shaderResourceCount++;
	}

	public void AssignShaderResource(string name)
	{
		// count is the largest BindCount among the declaring shaders, so enough consecutive ids
		// exist for the widest array. Every shader starts from the same ids[0].
		int count = CountResourceSlots(name, true);
		int[] ids = new int[count];
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = AllocateShaderResource();
		}
		for (int j = 0; j < reflections.Count; j++)
		{
			ShaderReflection reflection = reflections.Get(j);
			if (reflection != null)
			{
				ResourceBinding binding = reflection.FindBinding(name);
				if (binding != null)
				{
					// StartSlot marks the name as assigned. CountResourceSlots then rejects a
					// second assignment, and DeclareParameter builds the parameter's range from
					// it, so this must run before that declaration.
					binding.StartSlot = ids[0];
					// A shader whose binding is shorter than count binds only its first BindCount
					// ids.
					for (int k = 0; k < count && k < binding.BindCount; k++)
					{
						BindShaderResource(ids[k], j, binding.BindingPoint + k);
					}
				}
			}
		}
	}

	public void DeclareSampler(string name, MaskFlags sampler, string sampler_name = null)
	{
		// Without an explicit sampler name the texture name gets a suffix: "diffuse" looks for
		// "diffuseSampler".
		string samplerName = sampler_name ?? (name + "Sampler");
		AssignShaderResource(name);
		AssignSamplerState(sampler, samplerName);
	}

	public void BindUnorderedAccess(int id, int index, int size)
	{
		int shaderType = GetShaderType(index);
		// Column 3 of slotCounts tracks unordered-access slots; as with shader resources, the
		// value is stored as the slot under shader index and id.
		unorderedAccessSlots.Set(index, id, size);
		slotCounts.Set(shaderType, 3, MathUtil.Max(size + 1, slotCounts.Get(shaderType, 3)));
	}

	public int AllocateUnorderedAccess()
	{
		return unorderedAccessCount++;
	}

	public void AssignUnorderedAccess(string name)
	{
		// This mirrors AssignShaderResource, with Kind 3 required and UsageFlags used as the
		// assigned marker instead of StartSlot.
		int count = CountResourceSlots(name, false);
		int[] ids = new int[count];
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = AllocateUnorderedAccess();
		}
		for (int j = 0; j < reflections.Count; j++)
		{
			ShaderReflection reflection = reflections.Get(j);
			if (reflection == null)
			{
				continue;
			}
			ResourceBinding binding = reflection.FindBinding(name);
			if (binding != null)
			{
				binding.UsageFlags = ids[0];
				for (int k = 0; k < count && k < binding.BindCount; k++)
				{
					BindUnorderedAccess(ids[k], j, binding.BindingPoint + k);
				}
			}
		}
	}

	public override void ReportUnusedResources(ErrorCollector result)
	{
		// Problems are only added as warnings; nothing throws. A state or buffer id counts as used
		// if any slot maps to it.
		base.ReportUnusedResources(result);
		for (int i = 0; i < ConstantBufferCount; i++)
		{
			if (!constantBufferSlots.Contains(i))
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused constant buffer: # (n = #)").Arg((long)i, NumberStyle.Default).End((long)ConstantBufferCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int j = 0; j < SamplerStateCount; j++)
		{
			if (!samplerStateSlots.Contains(j))
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused sampler state: # (n = #)").Arg((long)j, NumberStyle.Default).End((long)SamplerStateCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int k = 0; k < ShaderResourceCount; k++)
		{
			bool unused = true;
			// A resource id counts as used if any shader binds it.
			for (int l = 0; l < base.ShaderCount; l++)
			{
				if (shaderResourceSlots.Get(l, k) >= 0)
				{
					unused = false;
					break;
				}
			}
			if (unused)
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused shader resource: # (n = #)").Arg((long)k, NumberStyle.Default).End((long)ShaderResourceCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int m = 0; m < UnorderedAccessCount; m++)
		{
			bool unused = true;
			for (int n = 0; n < base.ShaderCount; n++)
			{
				if (unorderedAccessSlots.Get(n, m) >= 0)
				{
					unused = false;
					break;
				}
			}
			if (unused)
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused unordered access resource: # (n = #)").Arg((long)m, NumberStyle.Default).End((long)UnorderedAccessCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int state = 0; state < RasterizerStateCount; state++)
		{
			if (!rasterizerStateSlots.Contains(state))
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused rasterizer state: # (n = #)").Arg((long)state, NumberStyle.Default).End((long)RasterizerStateCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int state = 0; state < DepthStencilStateCount; state++)
		{
			if (!depthStencilStateSlots.Contains(state))
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused depth/stencil state: # (n = #)").Arg((long)state, NumberStyle.Default).End((long)DepthStencilStateCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int state = 0; state < BlendStateCount; state++)
		{
			if (!blendStateSlots.Contains(state))
			{
				result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused blend state: # (n = #)").Arg((long)state, NumberStyle.Default).End((long)BlendStateCount, NumberStyle.Default), ConfigMessageKind.Warning));
			}
		}
		for (int parameter = 0; parameter < ParameterCount; parameter++)
		{
			// A parameter is unused only when it has no resource range, no unordered-access range
			// and no constant-buffer location (X < 0).
			if (parameterResources.Get(parameter).Length <= 0)
			{
				Point range = parameterUnorderedAccess.Get(parameter);
				if (range.Length <= 0 && parameterLocations.Get(parameter).X < 0)
				{
					result.Add(ConfigMessageFactory.Create(TextBuilder.CreateEncoder("Unused parameter slot: # (n = #)").Arg((long)parameter, NumberStyle.Default).End((long)ParameterCount, NumberStyle.Default), ConfigMessageKind.Warning));
				}
			}
		}
	}

	protected virtual void ResetParameters()
	{
		// This runs from OnDeactivate only when BeginPass was not followed by EndPass. It clears
		// every state object and unbinds every unordered-access slot.
		for (int i = 0; i < stateObjects.Count; i++)
		{
			SetStateObject(i, (IGridCell)null);
		}
		for (int j = 0; j < unorderedAccessObjects.Count; j++)
		{
			BindUnorderedAccessResource(j, (IGridBuffer)null);
		}
	}

	protected override void ReleaseResources()
	{
		// The null check lets a second release skip disposal. The fields below are all cleared, so
		// no method that reads them can run after release.
		if (constantBufferData != null)
		{
			DisposableHelper<ByteBuffer>.DisposeAll(constantBufferData);
			constantBufferData = null;
		}
		blendStateSlots = null;
		constantBufferDirty = null;
		constantBuffers = null;
		constantBufferSlots = null;
		depthStencilStateSlots = null;
		parameterLocations = null;
		parameterResources = null;
		parameterUnorderedAccess = null;
		rowMajorParameters = null;
		blendStateDeclarations = null;
		depthStencilStateDeclarations = null;
		rasterizerStateDeclarations = null;
		rasterizerStateSlots = null;
		samplerStateSlots = null;
		reflections = null;
		stateObjects = null;
		shaderResourceSlots = null;
		shaderResourceKinds = null;
		slotCounts = null;
		stateIndices = null;
		unorderedAccessObjects = null;
		unorderedAccessSlots = null;
		base.ReleaseResources();
	}

	protected sealed override void UploadChangedParameters()
	{
		// BeginPass performs the same two steps but passes true to UpdateDirtyState.
		UpdateDirtyState(false);
		UploadDirtyBuffers();
	}

	protected sealed override void EndPass()
	{
		// Clearing the flag tells OnDeactivate that the pass ended normally, so no reset is
		// needed.
		resetPending = false;
	}

	/// <summary>
	/// Called once before the first upload of a batch, and only when at least one buffer is dirty.
	/// </summary>
	[Hook]
	protected virtual void OnBeginUpdate()
	{
	}

	/// <summary>
	/// Called once after the last upload of a batch, and only when OnBeginUpdate was called.
	/// </summary>
	[Hook]
	protected virtual void OnEndUpdate()
	{
	}

	protected sealed override void OnDeactivate()
	{
		if (resetPending)
		{
			resetPending = false;
			ResetParameters();
		}
		SelectShaderSet(-1);
	}

	protected sealed override void DeclareParameter(int id, LayerKind type, string name, int value)
	{
		string bufferName;
		string variableName;
		// "Buffer.var" names its constant buffer directly. A bare name is searched for in all
		// buffers, and later in resource bindings.
		int separator = name.IndexOf(".");
		if (separator >= 0)
		{
			bufferName = name.Substring(0, separator);
			variableName = name.Substring(separator + 1);
		}
		else
		{
			bufferName = null;
			variableName = name;
		}
		ConstantBuffer buffer = null;
		ShaderVariable variable = null;
		if (bufferName == null)
		{
			foreach (ConstantBuffer candidate in constantBuffers.SecondValues)
			{
				ShaderVariable found;
				if ((found = candidate.FindVariable(variableName)) == null)
				{
					continue;
				}
				// A bare name found in two buffers is ambiguous and throws; it must then be
				// qualified.
				if (variable != null)
				{
					throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Ambiguous parameter name: " + name);
				}
				buffer = candidate;
				bufferName = buffer.Name;
				variable = found;
			}
		}
		else
		{
			buffer = ((IPairCollection<string, ConstantBuffer>)constantBuffers).GetValueOrDefault(bufferName, null);
			if (buffer != null)
			{
				variable = buffer.FindVariable(variableName);
			}
		}
		if (variable != null)
		{
			// value is compared with the variable's array length, so non-array parameters must
			// pass the reflected length.
			if (!variable.MatchesType(type) || variable.ArrayLength != value)
			{
				throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Mismatching parameter declaration: " + variable);
			}
			// AssignConstantBuffer must already have given the buffer an id.
			if (buffer.Index < 0)
			{
				throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Constant buffer has not been declared: " + bufferName);
			}
			if (variable.Offset + variable.Size > buffer.TotalSize)
			{
				throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Cannot declare unused parameter: " + variable);
			}
			// The stride is the variable's size rounded up to 16 bytes and split over its
			// elements: Size 20 with ArrayLength 2 gives 32 / 2 = 16. A non-array variable counts
			// as one element.
			int count = MathUtil.Max(1, variable.ArrayLength);
			// GetParameterBuffer reads this back as buffer id, byte offset, element stride and
			// element count.
			parameterLocations.Set(id, new IntVector4(buffer.Index, variable.Offset, (variable.Size + 15) / 16 * 16 / count, count));
			if (variable.IsRowMajor)
			{
				rowMajorParameters.Set(id, true);
			}
			return;
		}
		// A qualified name that failed to resolve falls straight through to the final throw; only
		// bare names may refer to textures or unordered-access resources.
		if (bufferName == null)
		{
			bool declared = false;
			for (int i = 0; i < reflections.Count; i++)
			{
				ShaderReflection reflection = reflections.Get(i);
				if (reflection == null)
				{
					continue;
				}
				ResourceBinding binding = reflection.FindBinding(variableName);
				if (binding == null)
				{
					continue;
				}
				if (!binding.MatchesResourceType(type))
				{
					throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Mismatching parameter declaration: " + binding);
				}
				Point existing;
				// StartSlot 4 with BindCount 2 gives [4, 6). Ranges from several shaders are
				// unioned into one range, which GetConstantIndex later indexes.
				if (binding.StartSlot >= 0)
				{
					Point range = Point.FromRange(binding.StartSlot, binding.StartSlot + binding.BindCount);
					existing = parameterResources.Get(id);
					if (!existing.IsEmpty)
					{
						range = range.Union(existing);
					}
					parameterResources.Set(id, range);
					declared = true;
					continue;
				}
				if (binding.UsageFlags >= 0)
				{
					Point range = Point.FromRange(binding.UsageFlags, binding.UsageFlags + binding.BindCount);
					existing = parameterUnorderedAccess.Get(id);
					if (!existing.IsEmpty)
					{
						range = range.Union(existing);
					}
					parameterUnorderedAccess.Set(id, range);
					declared = true;
					continue;
				}
				// The binding exists but was never assigned by AssignShaderResource or
				// AssignUnorderedAccess.
				throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Resource has not been declared: " + variableName);
			}
			if (declared)
			{
				return;
			}
		}
		throw GraphicsException.Create("DirectXEffect.DoParameterDeclare", "Unresolvable parameter name: " + name);
	}

	protected sealed override void BeginPass()
	{
		// resetPending stays true until EndPass. For each shader type present in the active set,
		// every constant-buffer and sampler slot up to the counts from slotCounts is applied
		// before dirty state and buffers are flushed.
		resetPending = true;
		SelectShaderSet(ActiveShaderSet);
		for (int i = 0; i < base.ShaderTypeCount; i++)
		{
			int index = GetShaderIndex(ActiveShaderSet, i);
			if (index < 0)
			{
				continue;
			}
			int count = slotCounts.Get(i, 0);
			for (int j = 0; j < count; j++)
			{
				ApplyConstantBuffer(i, j, constantBufferSlots.Get(index, j));
			}
			count = slotCounts.Get(i, 1);
			for (int k = 0; k < count; k++)
			{
				ApplySamplerState(i, k, samplerStateSlots.Get(index, k));
			}
		}
		UpdateDirtyState(true);
		UploadDirtyBuffers();
	}

	protected sealed override void PrepareFirstPass()
	{
	}

	protected sealed override void CreateShader(int shader_type, int shader_index, FilePath declaration)
	{
		ShaderReflection reflection = ReflectShader(declaration);
		for (int i = 0; i < reflection.ConstantBuffers.Length; i++)
		{
			ConstantBuffer buffer = reflection.ConstantBuffers.GetAt(i);
			// Buffers are merged by name across shaders. The first layout seen is kept, and a
			// later shader with a different layout throws.
			ConstantBuffer existing = ((IPairCollection<string, ConstantBuffer>)constantBuffers).GetValueOrDefault(buffer.Name, null);
			if (existing == null)
			{
				constantBuffers.Put(buffer.Name, buffer.Clone());
			}
			else if (!existing.MatchesLayout(buffer))
			{
				throw GraphicsException.Create("DirectXEffect.DoShaderCreate", "Incompatible constant buffer declaration:\n" + buffer.ToString());
			}
		}
		reflections.Set(shader_index, reflection);
		ByteBuffer code;
		// The bytecode is read from the shader file, compacted, and disposed once the shader
		// object has been created.
		using (code = PathExtensions.ReadAllBytes(declaration).Compact())
		{
			CreateShaderObject(shader_type, shader_index, code);
		}
	}

	protected virtual void UpdateDirtyState(bool flush)
	{
		EffectStateTracker.Update(this, flush);
	}

	protected void SetStateObject(int index, IGridCell buffer)
	{
		// stateObjects holds the current object per index; passing null clears the index.
		RenderingUtil.SwapReferences(stateObjects.Get(index), buffer);
		stateObjects.Set(index, buffer);
	}

	protected ByteBuffer GetParameterStorage(int index, int offset, int size)
	{
		// Marking the buffer dirty before handing out the write window ensures the next
		// UploadDirtyBuffers sends the whole buffer.
		constantBufferDirty.Set(index, true);
		return constantBufferData.Get(index).SetWindow(offset, size);
	}

	protected int GetConstantIndex(int id, int shader_type)
	{
		// Start 4 with Length 3 maps shader_type 1 to 4 + 1 = 5; shader_type 3 falls outside the
		// range and gives -1.
		Point range = parameterResources.Get(id);
		if (shader_type >= range.Length)
		{
			return -1;
		}
		return range.Start + shader_type;
	}

	protected int GetResourceIndex(int id, int shader_type)
	{
		Point range = parameterUnorderedAccess.Get(id);
		if (shader_type >= range.Length)
		{
			return -1;
		}
		return range.Start + shader_type;
	}

	[HotPath]
	private static int MakeStateKey(int declaration_id, int index)
	{
		// Categories 0 to 3 are used, so keys stay distinct as long as the category stays below 5.
		return declaration_id * 5 + index;
	}

	private void UploadDirtyBuffers()
	{
		int count = constantBufferDirty.Count;
		bool started = false;
		for (int i = 0; i < count; i++)
		{
			if (!constantBufferDirty.Get(i))
			{
				continue;
			}
			// The flag is cleared before uploading, so the buffer is uploaded once until it is
			// written again.
			constantBufferDirty.Set(i, false);
			if (!started)
			{
				started = true;
				OnBeginUpdate();
			}
			// Rewind makes the upload start at the buffer's beginning rather than wherever the
			// last parameter write stopped.
			ByteBuffer data = constantBufferData.Get(i).Rewind();
			UploadConstantBuffer(i, data);
		}
		if (started)
		{
			OnEndUpdate();
		}
	}

	private ByteBuffer GetParameterBuffer(int id, int shader_type, int value_size)
	{
		IntVector4 location = parameterLocations.Get(id);
		int buffer = location.X;
		int offset = location.Y;
		int stride = location.Z;
		int count = location.W;
		// X < 0 means the parameter is not in a constant buffer. shader_type is used as the
		// element index: offset 32 with stride 16 and shader_type 2 gives a window at byte 64 of
		// value_size bytes.
		if (buffer < 0 || value_size > stride || shader_type >= count)
		{
			return null;
		}
		return GetParameterStorage(buffer, offset + stride * shader_type, value_size);
	}

	private int CountResourceSlots(string name, bool texture)
	{
		int count = 0;
		// 2 is the Kind required for textures and 3 for unordered-access resources, the same
		// values the bind methods check.
		int kind = (texture ? 2 : 3);
		for (int i = 0; i < reflections.Count; i++)
		{
			ShaderReflection reflection = reflections.Get(i);
			if (reflection == null)
			{
				continue;
			}
			ResourceBinding binding = reflection.FindBinding(name);
			if (binding != null)
			{
				if (binding.Kind != kind)
				{
					throw GraphicsException.Create("DirectXEffect.ResourceCheck", "Wrong resource type: " + name);
				}
				// A binding already given a start slot or usage flag was assigned before, and
				// assigning it again throws.
				if (texture ? (binding.StartSlot >= 0) : (binding.UsageFlags >= 0))
				{
					throw GraphicsException.Create("DirectXEffect.ResourceCheck", "Resource has already been declared: " + name);
				}
				count = MathUtil.Max(count, binding.BindCount);
			}
		}
		// A count of 0 means no shader declares the name, since a found binding sets count to at
		// least its BindCount.
		if (count == 0)
		{
			throw GraphicsException.Create("DirectXEffect.ResourceCheck", "No such resource: " + name);
		}
		return count;
	}
}
