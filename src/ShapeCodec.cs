using System;


// Code generated with 'plywood.cs'. DO NOT EDIT!

/// <include file="Tinman.Shape.Overview.xml" path="doc/summary"/>
internal sealed class ShapeCodec : ConfiguratorObject<IVectorShape>
{
  /// <include file="Tinman.Shape.Absolute.xml" path="doc/summary"/>
  internal readonly ClassType AbsoluteShape;
  /// <include file="Tinman.Shape.Box.xml" path="doc/summary"/>
  internal readonly ClassType BoxShape;
  /// <include file="Tinman.Shape.Checkerboard.xml" path="doc/summary"/>
  internal readonly ClassType CheckerboardShape;
  /// <include file="Tinman.Shape.Circle.xml" path="doc/summary"/>
  internal readonly ClassType CircleShape;
  /// <include file="Tinman.Shape.Cubemap.xml" path="doc/summary"/>
  internal readonly ClassType CubemapShape;
  /// <include file="Tinman.Shape.File.xml" path="doc/summary"/>
  internal readonly ClassType FileShape;
  /// <include file="Tinman.Shape.Geometry.xml" path="doc/summary"/>
  internal readonly ClassType GeometryShape;
  /// <include file="Tinman.Shape.Georef.xml" path="doc/summary"/>
  internal readonly ClassType GeorefShape;
  /// <include file="Tinman.Shape.Group.xml" path="doc/summary"/>
  internal readonly ClassType GroupShape;
  /// <include file="Tinman.Shape.Invert.xml" path="doc/summary"/>
  internal readonly ClassType InvertShape;
  /// <include file="Tinman.Shape.Matrix.xml" path="doc/summary"/>
  internal readonly ClassType MatrixShape;
  /// <include file="Tinman.Shape.Maximum.xml" path="doc/summary"/>
  internal readonly ClassType MaximumShape;
  /// <include file="Tinman.Shape.Minimum.xml" path="doc/summary"/>
  internal readonly ClassType MinimumShape;
  /// <include file="Tinman.Shape.Offset.xml" path="doc/summary"/>
  internal readonly ClassType OffsetShape;

  private readonly ClassType RootShape;


  public override ConfigType Schema => RootShape;


  protected override IVectorShape Deserialize(ConfigValue config)
  {
    ConfigType type = config.ValueType;
    if (type == AbsoluteShape)
    {
      return ReadChild(config, "shape").ToAbsolute();
    }
    if (type == BoxShape)
    {
      Point2
        first = Converter.Pair.ReadChild(config, "first"),
        second = Converter.Pair.ReadChild(config, "second");
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      ArrayReader metadata = ReadMetadata(config.GetChild("metadata", false));
      double value = config.GetNumber("value");
      var kind = ShapeFeature.DimensionSet.ReadChild(config, "type");
      return ShapeBase.Create(Rect2d.FromCorners(first, second), georef, metadata, value, kind);
    }
    if (type == CheckerboardShape)
    {
      double size = config.GetNumber("size");
      var offset = Converter.Pair.ReadChild(config, "offset");
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      ArrayReader metadata = ReadMetadata(config.GetChild("metadata", false));
      return ShapeBase.Create(size, offset, georef, metadata);
    }
    if (type == CircleShape)
    {
      var center = Converter.Pair.ReadChild(config, "center");
      double radius = config.GetNumber("radius");
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      ArrayReader metadata = ReadMetadata(config.GetChild("metadata", false));
      return ShapeBase.Create(center, radius, georef, metadata);
    }
    if (type == CubemapShape)
    {
      var shape = ReadChild(config, "shape");
      double accuracy = config.GetNumber("accuracy");
      return ((IVectorTransforms)shape).Rotate(accuracy);
    }
    if (type == FileShape)
    {
      var data = DataSource.Schema.ReadChild(config, "data");
      ShapeFileFormat format = ShapeFileFormat.Resolve(config.GetString("format", false));
      RouteKind kinds = 0;
      if (config.GetBool("georef"))
        kinds |= RouteKind.Georef;
      if (config.GetBool("metadata"))
        kinds |= RouteKind.Metadata;
      if (config.GetBool("values"))
        kinds |= RouteKind.Values;
      if (config.GetBool("merge"))
        kinds |= RouteKind.Merge;
      var modifier = ModifierBase.ModifierInstances.ReadChild(config, "modifier");
      var filter = ReadSkipFilter.Instances.ReadChild(config, "filter");
      return new ShapeFile(data, format, kinds, modifier, filter);
    }
    if (type == GeometryShape)
    {
      ConfigList vertices = config.GetChild("vertices", false).Elements;
      ConfigValue child = config.GetChild("edges", false);
      ConfigList edges = child.IsNull ? null : child.Elements;
      child = config.GetChild("triangles", false);
      ConfigList triangles = child.IsNull ? null : child.Elements;
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      ArrayReader metadata = ReadMetadata(config.GetChild("metadata", false));
      Triangulator builder;
      int parity = config.GetInt("parity");
      child = config.GetChild("values", false);
      ConfigList values = child.IsNull ? null : child.Elements;
      builder = ShapeBase.Create(vertices.Count, edges == null ? 0 : edges.Count, triangles == null ? 0 : triangles.Count).SetCoordinateSystem(georef).SetSettings(metadata);
      for (int vertex = 0; vertex < vertices.Count; ++vertex)
        builder.InsertPoint(Converter.Pair.FromValue(vertices.GetAt(vertex)));
      if (edges != null)
        for (int edge = 0; edge < edges.Count; ++edge)
          builder.InsertEdge(Converter.Convert(Converter.Pair.FromValue(
            edges.GetAt(edge))));
      if (triangles != null)
        for (int triangle = 0; triangle < triangles.Count; ++triangle)
          builder.InsertFace(Converter.ToTriangle(Converter.Triple.FromValue(
            triangles.GetAt(triangle))));
      if (values != null)
        for (int column = 0; column < values.Count; ++column)
        {
          ConfigList entries;    var flag = ShapeBase3.FlagFromIndex(column);    if (flag != 0)
          {
            entries = values.GetAt(column).Elements;
            for (int entry = 0; entry < entries.Count; ++entry) builder.SetAttribute(entry,
              entries.GetAt(entry).AsNumber, flag);
          }
        }
      return builder.BuildAuto(parity, true);
    }
    if (type == GeorefShape)
    {
      var shape = ReadChild(config, "shape");
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      double accuracy = config.GetNumber("accuracy");
      return ((IVectorTransforms)shape).Translate(georef, accuracy);
    }
    if (type == GroupShape)
    {
      var shapes = FromArray(config.GetChild("shapes", false));
      CoordinateSystem georef = CoordinateSystem.Factory.ReadChild(config, "georef");
      ArrayReader metadata = ReadMetadata(config.GetChild("metadata", false));
      double accuracy = config.GetNumber("accuracy");
      IVectorShape group = ShapeBase.Create(
        georef == null ? CoordinateSystem.Empty : georef, metadata, accuracy);
      foreach (var shape in shapes) group.Union(shape);
      return group;
    }
    if (type == InvertShape)
      return ReadChild(config, "shape").Simplify();
    if (type == MatrixShape)
    {
      var shape = ReadChild(config, "shape");
      Matrix3 matrix = MatrixCodec.Default.ReadChild(config, "matrix");
      return shape.Transform(matrix);
    }
    if (type == MaximumShape)
    {
      var first = ReadChild(config, "first");
      var second = ReadChild(config, "second");
      return first.Intersect(second);
    }
    if (type == MinimumShape)
    {
      var first = ReadChild(config, "first");
      var second = ReadChild(config, "second");
      return first.Exclude(second);
    }
    if (type == OffsetShape)
    {
      var shape = ReadChild(config, "shape");
      double offset = config.GetNumber("offset");
      return shape.Scaled(offset);
    }
    return base.Deserialize(config);
  }



  /// <include file="Tinman.Shape.cs" path="doc/construct[@name='Shape_Archetypes']/*"/>
  [Constructor]
  public ShapeCodec()
  {
    RootShape = ClassType
      .NewBuilder("Tinman.Shape", TerrainCacheConfig.Instance)
      .With()
      .With(this)

      .Build();

    AbsoluteShape = ClassType
      .NewBuilder("Tinman.Shape.Absolute", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")

      .Build();

    BoxShape = ClassType
      .NewBuilder("Tinman.Shape.Box", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("first", Converter.Pair)
      .With("second", Converter.Pair)
      .With("georef", CoordinateSystem.Factory.Name)
      .With("metadata", ConfigType.Text)
      .With("value", ConfigType.Number, ConfigValue.NaNValue)
      .With("type", ShapeFeature.DimensionSet, ShapeFeature.DimensionSet.ToValue(StyleFlags2.None))

      .Build();

    CheckerboardShape = ClassType
      .NewBuilder("Tinman.Shape.Checkerboard", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("size", ConfigType.Number, ConfigValue.OneValue, "# > 0")
      .With("offset", Converter.Pair, Converter.Pair.ToValue(Point2.Zero))
      .With("georef", CoordinateSystem.Factory.Name)
      .With("metadata", ConfigType.Text)

      .Build();

    CircleShape = ClassType
      .NewBuilder("Tinman.Shape.Circle", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("center", Converter.Pair)
      .With("radius", ConfigType.Number, "# >= 0")
      .With("georef", CoordinateSystem.Factory.Name)
      .With("metadata", ConfigType.Text)

      .Build();

    CubemapShape = ClassType
      .NewBuilder("Tinman.Shape.Cubemap", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")
      .With("accuracy", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")

      .Build();

    FileShape = ClassType
      .NewBuilder("Tinman.Shape.File", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("data", DataSource.Schema.Name, "# != null")
      .With("format", ConfigType.Text, ConfigValue.NewString(ShapeFileFormat.AnyFormat.Title))
      .With("georef", ConfigType.Boolean, ConfigValue.TrueValue)
      .With("merge", ConfigType.Boolean, ConfigValue.FalseValue)
      .With("metadata", ConfigType.Boolean, ConfigValue.FalseValue)
      .With("values", ConfigType.Boolean, ConfigValue.FalseValue)
      .With("modifier", ModifierBase.ModifierInstances.Name)
      .With("filter", ReadSkipFilter.Instances.Name)

      .Build();

    GeometryShape = ClassType
      .NewBuilder("Tinman.Shape.Geometry", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("vertices", Converter.Pair.Name.ToArray(), "# != null")
      .With("edges", Converter.Pair.Name.ToArray())
      .With("triangles", Converter.Triple.Name.ToArray())
      .With("parity", ConfigType.Number, ConfigValue.ZeroValue)
      .With("georef", CoordinateSystem.Factory.Name)
      .With("metadata", ConfigType.Text)
      .With("values", ConfigType.Number.ToArray().ToArray())

      .Build();

    GeorefShape = ClassType
      .NewBuilder("Tinman.Shape.Georef", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")
      .With("georef", CoordinateSystem.Factory.Name, "# != null")
      .With("accuracy", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")

      .Build();

    GroupShape = ClassType
      .NewBuilder("Tinman.Shape.Group", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shapes", RootShape.ToArray(), "# != null")
      .With("georef", CoordinateSystem.Factory.Name)
      .With("metadata", ConfigType.Text, ConfigValue.NullValue)
      .With("accuracy", ConfigType.Number, ConfigValue.ZeroValue, "# >= 0")

      .Build();

    InvertShape = ClassType.
      NewBuilder("Tinman.Shape.Invert", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")

      .Build();

    MatrixShape = ClassType
      .NewBuilder("Tinman.Shape.Matrix", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")
      .With("matrix", MatrixCodec.Default)

      .Build();

    MaximumShape = ClassType
      .NewBuilder("Tinman.Shape.Maximum", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("first", RootShape, "# != null")
      .With("second", RootShape, "# != null")

      .Build();

    MinimumShape = ClassType
      .NewBuilder("Tinman.Shape.Minimum", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("first", RootShape, "# != null")
      .With("second", RootShape, "# != null")

      .Build();

    OffsetShape = ClassType
      .NewBuilder("Tinman.Shape.Offset", TerrainCacheConfig.Instance)
      .With(RootShape)

      .With("shape", RootShape, "# != null")
      .With("offset", ConfigType.Number)

      .Build();
  }



  [HotPath]
  internal static ArrayReader ReadMetadata(ConfigValue value)
    => value.IsNull ? null : ArrayBuilder.Parse(value.AsString);


  [HotPath]
  internal static ConfigValue WriteGeoref(CoordinateSystem georef)
    => georef != null && !georef.Equals(CoordinateSystem.Empty) ?
      georef.ToConfig() : ConfigValue.NullValue;


  [HotPath]
  internal static ConfigValue WriteMetadata(ArrayReader metadata)
    => metadata != null && !metadata.IsEmpty ?
      ConfigValue.NewString(metadata.ToString(true)) : ConfigValue.NullValue;


  internal ConfigValue WriteShapeNode(ShapeBase3 shape)
  {
    ConfigValue result = GeometryShape
      .EmptyValue()
      .NewInstance()
      .SetLong("parity", shape.WindingSign)
      .SetChild("georef", WriteGeoref(shape.Space))
      .SetChild("metadata", WriteMetadata(shape.Filter))
      .Resolve(shape);
      
    if (shape.VertexCount > 0)
    {
      // vertices
      ConfigValue
        list = Converter.Pair.Name
        .ToArray()
        .EmptyValue()
        .NewInstance();
      int vertex = 0;
      while (vertex < shape.VertexCount)
      {
        list.Elements.Append().CopyFrom(
          Converter.Pair.ToValue(shape.VertexAt(vertex)));
        vertex += 1;
      }
      result.SetChild("vertices", list);

      // values
      if (shape.FlagSet != 0)
      {
        list = ConfigType.Number.ToArray().DefaultValue();
        for (int column = 0; column <= 1; ++column)
        {
          ConfigValue entries = list.Elements.Append();
          StyleFlags2 flag = ShapeBase3.FlagFromIndex(column);
          if ((shape.FlagSet & flag) != 0)
          {
            entries = entries.NewInstance();
            for (int entry = 0; entry < shape.VertexCount; ++entry)
              entries.Elements.Append().AsNumber = shape.Weight(entry, flag);
          }
        }
        result.SetChild("values", list);
      }
    }

    // edges
    if (shape.EdgeCount > 0)
    {
      ConfigValue edges = Converter.Pair.Name
        .ToArray()
        .EmptyValue()
        .NewInstance();
      for (int edge = 0; edge < shape.EdgeCount; ++edge)
        edges.Elements.Append().CopyFrom(
          Converter.Pair.ToValue(Converter.Convert(shape.SampleAt(edge))));
      result.SetChild("edges", edges);
    }

    // triangles
    if (shape.TriangleCount > 0)
    {
      ConfigValue triangles = Converter.Triple.Name
        .ToArray()
        .EmptyValue()
        .NewInstance();
      for (int triangle = 0; triangle < shape.TriangleCount; ++triangle)
        triangles.Elements.Append().CopyFrom(
          Converter.Triple.ToValue(Converter.Convert(shape.FrameAt(triangle))));
      result.SetChild("triangles", triangles);
    }

    return result;
  }



  /// <include file="Tinman.Shape.cs" path="doc/static[@name='Shape_Empty']/*"/>
  internal static readonly SingletonBase<ShapeCodec> Holder = new DefaultSingleton<ShapeCodec>();
}
