/// <summary>Translates packed material values to and from configuration values.</summary>
internal sealed class MaterialConverter : DescriptorBase<long> {
  /// <summary>The configuration type of a mix of up to four materials.</summary>
  private readonly ClassType mixType;
  /// <summary>The configuration type of a single material identifier.</summary>
  private readonly ClassType tokenType;
  /// <summary>The base configuration type of all materials.</summary>
  private readonly ClassType materialType;
  /// <summary>The configuration type of a weighted material.</summary>
  private readonly ClassType weightType;

  /// <inheritdoc />
  public override ConfigType Schema {
    get {
      return materialType;
    }
  }

  /// <inheritdoc />
  public override ConfigValue Serialize(long value) {
    // Slots are visited from index 3 down to 0, so the list holds them in reverse slot order, and
    // slots whose weight byte is 0 are skipped entirely.
    IIndexedList<ConfigValue> nodes = new ArrayList<ConfigValue>(4);
    ConfigValue mix;
    for (int i = 3; i >= 0; i--) {
      int id;
      int weight = MaterialMath.GetByte(value, i);
      if (weight != 0) {
        id = MaterialMath.GetChannel(value, i);
        ConfigValue node = tokenType.GetPrototype().NewInstance().SetLong("id", (long)id);
        // A full weight of 255 stays a bare token, and anything lower is wrapped with a fraction
        // of 255: for example, 128 becomes about 0.502.
        if (weight < 255) {
          node = weightType.GetPrototype().NewInstance().SetChild("material", node).SetNumber("weight", weight / 255d);
        }
        nodes.Add(node);
      }
    }
    // The empty material maps to a null node, which Deserialize maps back to 0.
    if (nodes.Length == 0) return ConfigValue.NullValue;
    // A lone node is returned without a mix wrapper, so a single material round-trips as a token
    // or weight node.
    if (nodes.Length == 1) return nodes.GetAt(0);
    mix = mixType.GetPrototype().NewInstance().SetChild("a", nodes.GetAt(0)).SetChild("b", nodes.GetAt(1));
    if (nodes.Length > 2) mix.SetChild("c", nodes.GetAt(2));
    if (nodes.Length > 3) mix.SetChild("d", nodes.GetAt(3));
    return mix;
  }

  /// <inheritdoc />
  protected override long Deserialize(ConfigValue node) {
    // A null node is the empty material, which packs to 0.
    if (node.IsNull) return 0L;
    ConfigType type = node.ValueType;
    // The types are compared by reference, so this holds only for the exact type instances built
    // in the constructor.
    if ((object)type == (object)tokenType) {
      // A token packs its id into all four identifier bytes with weight 255 in slot 0 only: id 7
      // gives identifiers 7,7,7,7 and weights 255,0,0,0.
      return MaterialMath.ReplicateByte(node.GetInt("id"), 255);
    }
    if ((object)type == (object)weightType) {
      long material = FromChild(node, "material");
      // The fraction is rounded half up and clamped: 0.502 gives 255*0.502+0.5, which is about
      // 128.5, truncated to 128, matching what Serialize wrote.
      int weight = (int)MathUtil.Clamp(255d * node.GetNumber("weight") + 0.5, 0d, 255d);
      // Blending against an empty value with zero weight scales the child's weights by weight/255.
      return MaterialMath.BlendTopFour(material, 0L, weight, 0);
    }
    if ((object)type == (object)mixType) {
      long a = FromChild(node, "a");
      long b = FromChild(node, "b");
      long c = FromChild(node, "c");
      long d = FromChild(node, "d");
      // Each child counts at full weight, and only the four strongest merged channels survive.
      return MaterialMath.BlendFour(a, b, c, d, 255, 255, 255, 255);
    }
    return base.Deserialize(node);
  }

  /// <summary>Declares the material configuration types.</summary>
  [Constructor]
  public MaterialConverter() {
    // The abstract base type is the field type of material, a, b, c and d, so any subtype,
    // including a nested mix, can appear there.
    materialType = ClassType.NewBuilder("Tinman.Material", (TinmanModule)TerrainCacheConfig.Instance).Abstract().Build();
    tokenType = ClassType.NewBuilder("Tinman.Material.Token", (TinmanModule)TerrainCacheConfig.Instance).Extends(materialType).Field("id", ConfigType.Number, "# >= 0 && # <= 255").Build();
    weightType = ClassType.NewBuilder("Tinman.Material.Weight", (TinmanModule)TerrainCacheConfig.Instance).Extends(materialType).Field("material", materialType, null).Field("weight", ConfigType.Number, "# >= 0 && # <= 1").Build();
    mixType = ClassType.NewBuilder("Tinman.Material.Mix", (TinmanModule)TerrainCacheConfig.Instance).Extends(materialType).Field("a", materialType, null).Field("b", materialType, null).Field("c", materialType, null, null).Field("d", materialType, null, null).Build();
  }

  internal static readonly SingletonBase<MaterialConverter> Instance = new DefaultSingleton<MaterialConverter>();
}
