using System;

internal sealed class MaterialSerializer : ConfiguratorObject<IStyleSheet>
{
	internal readonly IBinder<SymbolKinds> flagsSchema;
	private readonly ClassType _textureSchema;
	private readonly ClassType _materialSchema;

	public override ConfigType Schema => _materialSchema;

	protected override IStyleSheet Deserialize(ConfigValue value)
	{
		if (ReferenceEquals(value.ValueType, _materialSchema))
		{
			Material material = new Material();
			material.BaseColor.Value = Color.FromPacked(PackedColor.BaseColors.Read(value, "baseColor"));
			material.Displacement.Value = (float)value.GetNumber("displacement");
			material.Emissive.Value = Color.FromPacked(PackedColor.BaseColors.Read(value, "emissive"));
			material.Glossiness.Value = (float)value.GetNumber("glossiness");
			material.LineThickness = (float)value.GetNumber("lineThickness");
			material.Metalness.Value = (float)value.GetNumber("metalness");
			material.Normal.Value = (float)value.GetNumber("normal");
			material.Occlusion.Value = (float)value.GetNumber("occlusion");
			material.Opacity.Value = (float)value.GetNumber("opacity");
			material.Reflectivity.Value = Color.FromPacked(PackedColor.BaseColors.Read(value, "reflectivity"));
			material.Refraction = (float)value.GetNumber("refraction");
			material.Roughness.Value = (float)value.GetNumber("roughness");
			material.Specularity.Value = (float)value.GetNumber("specularity");
			material.Translucency.Value = Color.FromPacked(PackedColor.BaseColors.Read(value, "translucency"));
			material.Transmission.Value = (float)value.GetNumber("transmission");
			ReadTexture(value.GetChild("baseColorMap", false), material.BaseColor);
			ReadTexture(value.GetChild("displacementMap", false), material.Displacement);
			ReadTexture(value.GetChild("emissiveMap", false), material.Emissive);
			ReadTexture(value.GetChild("glossinessMap", false), material.Glossiness);
			ReadTexture(value.GetChild("metalnessMap", false), material.Metalness);
			ReadTexture(value.GetChild("normalMap", false), material.Normal);
			ReadTexture(value.GetChild("occlusionMap", false), material.Occlusion);
			ReadTexture(value.GetChild("opacityMap", false), material.Opacity);
			ReadTexture(value.GetChild("reflectivityMap", false), material.Reflectivity);
			ReadTexture(value.GetChild("roughnessMap", false), material.Roughness);
			ReadTexture(value.GetChild("specularityMap", false), material.Specularity);
			ReadTexture(value.GetChild("translucencyMap", false), material.Translucency);
			ReadTexture(value.GetChild("transmissionMap", false), material.Transmission);
			return material;
		}
		return base.Deserialize(value);
	}

	[Constructor]
	public MaterialSerializer()
	{
		IBuilder<SymbolKinds> builder = EnumFactory<SymbolKinds>.Create("Solvedex.Model.Material.Flags", ResourcePackage.Instance, null, null, false);
		builder.Add("Extra", SymbolKinds.Extra, null);
		builder.Add("ClampU", SymbolKinds.ClampU, null);
		builder.Add("ClampV", SymbolKinds.ClampV, null);
		builder.Add("MirrorU", SymbolKinds.MirrorU, null);
		builder.Add("MirrorV", SymbolKinds.MirrorV, null);
		flagsSchema = builder.Build(false, false).WithComparer(new EnumNameComparer<SymbolKinds>());
		_textureSchema = ClassType.NewBuilder("Solvedex.Model.Material.Texture", ResourcePackage.Instance)
			.AddField("texture", (INamed)TextureSource.Schema, null, null)
			.AddField("flags", (INamed)flagsSchema, flagsSchema.ToValue(SymbolKinds.None), null)
			.AddField("channel", ConfigType.Number, ConfigValue.ZeroValue, "0 <= # && # <= 3")
			.Build();
		_materialSchema = ClassType.NewBuilder("Solvedex.Model.Material", ResourcePackage.Instance)
			.AddResolver(this)
			.AddField("baseColor", (INamed)PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-1L), null)
			.AddField("baseColorMap", (ConfigType)_textureSchema, null, null)
			.AddField("displacement", ConfigType.Number, ConfigValue.ZeroValue, null)
			.AddField("displacementMap", (ConfigType)_textureSchema, null, null)
			.AddField("emissive", (INamed)PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-281474976710656L), null)
			.AddField("emissiveMap", (ConfigType)_textureSchema, null, null)
			.AddField("glossiness", ConfigType.Number, ConfigValue.ZeroValue, null)
			.AddField("glossinessMap", (ConfigType)_textureSchema, null, null)
			.AddField("lineThickness", ConfigType.Number, ConfigValue.OneValue, null)
			.AddField("metalness", ConfigType.Number, ConfigValue.NewNumber(-1d), null)
			.AddField("metalnessMap", (ConfigType)_textureSchema, null, null)
			.AddField("normal", ConfigType.Number, ConfigValue.OneValue, null)
			.AddField("normalMap", (ConfigType)_textureSchema, null, null)
			.AddField("occlusion", ConfigType.Number, ConfigValue.OneValue, null)
			.AddField("occlusionMap", (ConfigType)_textureSchema, null, null)
			.AddField("opacity", ConfigType.Number, ConfigValue.ZeroValue, null)
			.AddField("opacityMap", (ConfigType)_textureSchema, null, null)
			.AddField("reflectivity", (INamed)PackedColor.BaseColors, Material.ReflectanceColor(1.5f).ToConfig(), null)
			.AddField("reflectivityMap", (ConfigType)_textureSchema, null, null)
			.AddField("refraction", ConfigType.Number, ConfigValue.NewNumber(1.5), null)
			.AddField("roughness", ConfigType.Number, ConfigValue.OneValue, null)
			.AddField("roughnessMap", (ConfigType)_textureSchema, null, null)
			.AddField("specularity", ConfigType.Number, ConfigValue.OneValue, null)
			.AddField("specularityMap", (ConfigType)_textureSchema, null, null)
			.AddField("translucency", (INamed)PackedColor.BaseColors, PackedColor.BaseColors.ToValue(-281474976710656L), null)
			.AddField("translucencyMap", (ConfigType)_textureSchema, null, null)
			.AddField("transmission", ConfigType.Number, ConfigValue.ZeroValue, null)
			.AddField("transmissionMap", (ConfigType)_textureSchema, null, null)
			.Build();
	}

	private void ReadTexture(ConfigValue value, IFrameState parameter)
	{
		if (value.IsNull)
		{
			parameter.Texture = null;
			parameter.Flags = SymbolKinds.None;
			return;
		}
		parameter.Texture = TextureSource.Schema.Read(value, "texture");
		parameter.Flags = flagsSchema.Read(value, "flags");
	}

	internal ConfigValue WriteTexture(IFrameState parameter)
	{
		if (parameter.Texture == null && parameter.Flags == SymbolKinds.None)
		{
			return ConfigValue.NullValue;
		}
		return _textureSchema.GetTemplate().NewInstance()
			.SetConfigured("texture", (IFactory)parameter.Texture)
			.SetChild("flags", flagsSchema.ToValue(parameter.Flags));
	}

	internal static readonly SingletonBase<MaterialSerializer> Lazy = new DefaultSingleton<MaterialSerializer>();
}
