using System;

internal sealed class Material : IStyleSheet, IEquatable<IStyleSheet>, IFactory
{
	private readonly MaterialParameter<Color> _baseColor;
	private readonly MaterialParameter<float> _displacement;
	private readonly MaterialParameter<Color> _emissive;
	private readonly MaterialParameter<float> _glossiness;
	private float _lineThickness;
	private readonly MaterialParameter<float> _metalness;
	private readonly MaterialParameter<float> _normal;
	private readonly MaterialParameter<float> _occlusion;
	private readonly MaterialParameter<float> _opacity;
	private readonly MaterialParameter<Color> _reflectivity;
	private float _refraction;
	private readonly MaterialParameter<float> _roughness;
	private readonly MaterialParameter<float> _specularity;
	private readonly MaterialParameter<Color> _translucency;
	private readonly MaterialParameter<float> _transmission;

	public static IBinder<IStyleSheet> Schema => MaterialSerializer.Lazy.GetInstance();

	public ConfigValue ToConfig()
	{
		MaterialSerializer serializer = MaterialSerializer.Lazy.GetInstance();
		return serializer.Schema.GetTemplate().NewInstance()
			.SetChild("baseColor", _baseColor.Value.ToConfig())
			.SetChild("emissive", _emissive.Value.ToConfig())
			.SetChild("reflectivity", _reflectivity.Value.ToConfig())
			.SetChild("translucency", _translucency.Value.ToConfig())
			.SetChild("baseColorMap", serializer.WriteTexture(_baseColor))
			.SetChild("displacementMap", serializer.WriteTexture(_displacement))
			.SetChild("emissiveMap", serializer.WriteTexture(_emissive))
			.SetChild("glossinessMap", serializer.WriteTexture(_glossiness))
			.SetChild("metalnessMap", serializer.WriteTexture(_metalness))
			.SetChild("normalMap", serializer.WriteTexture(_normal))
			.SetChild("occlusionMap", serializer.WriteTexture(_occlusion))
			.SetChild("opacityMap", serializer.WriteTexture(_opacity))
			.SetChild("reflectivityMap", serializer.WriteTexture(_reflectivity))
			.SetChild("roughnessMap", serializer.WriteTexture(_roughness))
			.SetChild("specularityMap", serializer.WriteTexture(_specularity))
			.SetChild("translucencyMap", serializer.WriteTexture(_translucency))
			.SetChild("transmissionMap", serializer.WriteTexture(_transmission))
			.SetFloat("displacement", _displacement.Value)
			.SetFloat("glossiness", _glossiness.Value)
			.SetFloat("lineThickness", _lineThickness)
			.SetFloat("metalness", _metalness.Value)
			.SetFloat("normal", _normal.Value)
			.SetFloat("occlusion", _occlusion.Value)
			.SetFloat("opacity", _opacity.Value)
			.SetFloat("refraction", _refraction)
			.SetFloat("roughness", _roughness.Value)
			.SetFloat("specularity", _specularity.Value)
			.SetFloat("transmission", _transmission.Value)
			.Resolve(this);
	}

	public MaterialParameter<Color> BaseColor => _baseColor;

	public MaterialParameter<float> Displacement => _displacement;

	public MaterialParameter<Color> Emissive => _emissive;

	public MaterialParameter<float> Glossiness => _glossiness;

	public float LineThickness
	{
		get => _lineThickness;
		set => _lineThickness = value;
	}

	public MaterialParameter<float> Metalness => _metalness;

	public MaterialParameter<float> Normal => _normal;

	public MaterialParameter<float> Occlusion => _occlusion;

	public MaterialParameter<float> Opacity => _opacity;

	public MaterialParameter<Color> Reflectivity => _reflectivity;

	public float Refraction
	{
		get => _refraction;
		set => _refraction = MathUtil.Max(value, 1f);
	}

	public MaterialParameter<float> Roughness => _roughness;

	public MaterialParameter<float> Specularity => _specularity;

	public MaterialParameter<Color> Translucency => _translucency;

	public MaterialParameter<float> Transmission => _transmission;

	[Factory]
	[HotPath]
	public static Material FromPackedColor(long color, float lineThickness = 1f)
	{
		return FromColor(Color.FromPacked(color), lineThickness);
	}

	[Factory]
	[HotPath]
	public static Material FromColor(Color color, float lineThickness = 1f)
	{
		return new Material { BaseColor = { Value = color }, LineThickness = lineThickness };
	}

	public Material()
	{
		_baseColor = new ColorParameter(Color.White);
		_displacement = new ScalarParameter(0f, Range.Unbounded, true);
		_emissive = new ColorParameter(Color.Black);
		_glossiness = new ScalarParameter(0f, Range.Unit, true);
		_lineThickness = 1f;
		_metalness = new ScalarParameter(-1f, Range.Between(-1f, 1f), true);
		_normal = new ScalarParameter(1f, Range.Unbounded, false);
		_occlusion = new ScalarParameter(1f, Range.Unit, true);
		_opacity = new ScalarParameter(0f, Range.Unit, true);
		_reflectivity = new ColorParameter(ReflectanceColor(1.5f));
		_refraction = 1.5f;
		_roughness = new ScalarParameter(1f, Range.Unit, true);
		_specularity = new ScalarParameter(1f, Range.NonNegative, true);
		_translucency = new ColorParameter(Color.Black);
		_transmission = new ScalarParameter(0f, Range.Unit, true);
	}

	[HotPath]
	public static float ReflectanceFromIor(float ior = 1.5f)
	{
		return MathUtil.Square((ior - 1f) / (ior + 1f));
	}

	[HotPath]
	public static Color ReflectanceColor(float ior = 1.5f)
	{
		float reflectance = ReflectanceFromIor(ior);
		return new Color(reflectance, reflectance, reflectance, 1f).Quantize();
	}

	public Material Clone()
	{
		Material result = new Material();
		result._baseColor.CopyFrom(_baseColor);
		result._displacement.CopyFrom(_displacement);
		result._emissive.CopyFrom(_emissive);
		result._glossiness.CopyFrom(_glossiness);
		result._lineThickness = _lineThickness;
		result._metalness.CopyFrom(_metalness);
		result._normal.CopyFrom(_normal);
		result._occlusion.CopyFrom(_occlusion);
		result._opacity.CopyFrom(_opacity);
		result._reflectivity.CopyFrom(_reflectivity);
		result._refraction = _refraction;
		result._roughness.CopyFrom(_roughness);
		result._specularity.CopyFrom(_specularity);
		result._translucency.CopyFrom(_translucency);
		result._transmission.CopyFrom(_transmission);
		return result;
	}

	public bool Equals(IStyleSheet other)
	{
		if (ReferenceEquals(other, this))
		{
			return true;
		}
		if (other == null)
		{
			return false;
		}
		return _lineThickness == other.LineThickness
			&& _refraction == other.Refraction
			&& _baseColor.Equals(other.BaseColor)
			&& _displacement.Equals(other.Displacement)
			&& _emissive.Equals(other.Emissive)
			&& _glossiness.Equals(other.Glossiness)
			&& _metalness.Equals(other.Metalness)
			&& _normal.Equals(other.Normal)
			&& _occlusion.Equals(other.Occlusion)
			&& _opacity.Equals(other.Opacity)
			&& _reflectivity.Equals(other.Reflectivity)
			&& _roughness.Equals(other.Roughness)
			&& _specularity.Equals(other.Specularity)
			&& _translucency.Equals(other.Translucency)
			&& _transmission.Equals(other.Transmission);
	}

	public override int GetHashCode()
	{
		int hash = 1800391450;
		hash = HashCodeCombiner.CombineSingle(_lineThickness, hash);
		hash = HashCodeCombiner.CombineSingle(_refraction, hash);
		hash = HashCodeCombiner.CombineObject(_baseColor, hash);
		hash = HashCodeCombiner.CombineObject(_displacement, hash);
		hash = HashCodeCombiner.CombineObject(_emissive, hash);
		hash = HashCodeCombiner.CombineObject(_glossiness, hash);
		hash = HashCodeCombiner.CombineObject(_metalness, hash);
		hash = HashCodeCombiner.CombineObject(_normal, hash);
		hash = HashCodeCombiner.CombineObject(_occlusion, hash);
		hash = HashCodeCombiner.CombineObject(_opacity, hash);
		hash = HashCodeCombiner.CombineObject(_reflectivity, hash);
		hash = HashCodeCombiner.CombineObject(_roughness, hash);
		hash = HashCodeCombiner.CombineObject(_specularity, hash);
		hash = HashCodeCombiner.CombineObject(_translucency, hash);
		hash = HashCodeCombiner.CombineObject(_transmission, hash);
		return hash;
	}

	public IStyleSheet Normalize(IDictionaryBase<IComparableKey, IComparableKey> folding = null)
	{
		Material result = Clone();
		
		if (MathUtil.NearlyEqual(result.Displacement.Value, 0f))
		{
			result.Displacement.ResetToDefault();
		}
		if (result.Emissive.Value.Equals(Color.Black))
		{
			result.Emissive.ResetToDefault();
		}
		if (MathUtil.NearlyEqual(result.Glossiness.Value, 0f))
		{
			result.Glossiness.ResetToDefault();
		}
		if (result.Metalness.Value < 0f)
		{
			result.Metalness.ResetToDefault();
			result.Roughness.ResetToDefault();
		}
		if (MathUtil.NearlyEqual(result.Metalness.Value, 0f))
		{
			result.Metalness.Assign(0f);
		}
		if (MathUtil.NearlyEqual(result.Normal.Value, 0f))
		{
			result.Normal.Assign(0f);
		}
		if (MathUtil.NearlyEqual(result.Occlusion.Value, 0f))
		{
			result.Occlusion.Assign(0f);
		}
		if (result.Reflectivity.Value.Equals(Color.Black))
		{
			result.Reflectivity.Assign(Color.Black);
		}
		if (MathUtil.NearlyEqual(result.Roughness.Value, 0f))
		{
			result.Roughness.Assign(0f);
		}
		if (MathUtil.NearlyEqual(result.Specularity.Value, 0f))
		{
			result.Specularity.Assign(0f);
		}
		if (result.Translucency.Value.Equals(Color.Black))
		{
			result.Translucency.ResetToDefault();
		}
		if (MathUtil.NearlyEqual(result.Transmission.Value, 0f))
		{
			result.Transmission.Assign(0f);
		}
		
		FoldUnit(result.BaseColor, true);
		FoldUnit(result.Displacement, false);
		FoldUnit(result.Emissive, true);
		FoldUnit(result.Glossiness, false);
		FoldUnit(result.Metalness, false);
		FoldUnit(result.Normal, true);
		FoldUnit(result.Occlusion, false);
		FoldUnit(result.Opacity, false);
		FoldUnit(result.Reflectivity, true);
		FoldUnit(result.Roughness, false);
		FoldUnit(result.Specularity, false);
		FoldUnit(result.Translucency, true);
		FoldUnit(result.Transmission, false);
		
		if (folding != null)
		{
			result.BaseColor.Texture = FoldUnit(result.BaseColor.Texture, folding);
			result.Displacement.Texture = FoldUnit(result.Displacement.Texture, folding);
			result.Emissive.Texture = FoldUnit(result.Emissive.Texture, folding);
			result.Glossiness.Texture = FoldUnit(result.Glossiness.Texture, folding);
			result.Metalness.Texture = FoldUnit(result.Metalness.Texture, folding);
			result.Normal.Texture = FoldUnit(result.Normal.Texture, folding);
			result.Occlusion.Texture = FoldUnit(result.Occlusion.Texture, folding);
			result.Opacity.Texture = FoldUnit(result.Opacity.Texture, folding);
			result.Reflectivity.Texture = FoldUnit(result.Reflectivity.Texture, folding);
			result.Roughness.Texture = FoldUnit(result.Roughness.Texture, folding);
			result.Specularity.Texture = FoldUnit(result.Specularity.Texture, folding);
			result.Translucency.Texture = FoldUnit(result.Translucency.Texture, folding);
			result.Transmission.Texture = FoldUnit(result.Transmission.Texture, folding);
			
			if (!(result.BaseColor.Texture == BaseColor.Texture && result.Displacement.Texture == Displacement.Texture && result.Emissive.Texture == Emissive.Texture && result.Glossiness.Texture == Glossiness.Texture && result.Metalness.Texture == Metalness.Texture && result.Normal.Texture == Normal.Texture && result.Occlusion.Texture == Occlusion.Texture && result.Opacity.Texture == Opacity.Texture && result.Reflectivity.Texture == Reflectivity.Texture && result.Roughness.Texture == Roughness.Texture && result.Specularity.Texture == Specularity.Texture && result.Translucency.Texture == Translucency.Texture && result.Transmission.Texture == Transmission.Texture))
			{
				return result;
			}
		}
		return result.Equals(this) ? this : result;
	}
	
	private static IScopeNode FoldUnit(IScopeNode texture, IDictionaryBase<IComparableKey, IComparableKey> folding = null)
	{
		if (folding != null && texture != null)
		{
			if (((IPairCollection<IComparableKey, IComparableKey>)folding).GetValueOrDefault(texture, null) is IScopeNode alreadyFolded)
			{
				return alreadyFolded;
			}
			folding.SetValue(texture, texture);
		}
		return texture;
	}
	
	[HotPath]
	private static void FoldUnit(IFrameState map, bool color)
	{
		if ((map.Flags & SymbolKinds.ClampU) != 0)
		{
			map.Flags &= ~SymbolKinds.MirrorU;
		}
		if ((map.Flags & SymbolKinds.ClampV) != 0)
		{
			map.Flags &= ~SymbolKinds.MirrorV;
		}
		if (map.Texture == null | color)
		{
			map.Mode = 0;
		}
	}
}
