/// <summary>
/// Reads a Wavefront OBJ text file into one indexed mesh that is split into one draw call per
/// material range. DoReadModel reads line by line, collecting positions with optional colors,
/// texture coordinates and normals into lists. Each face is turned into triangles through
/// GetVertexIndex, which shares vertices that have the same index combination and smoothing group.
/// mtllib lines fill _materials through LoadMaterials, and usemtl lines record where each material
/// starts in the index list. After the last line the mesh is built, prepared and transformed, and
/// each non-empty material range becomes a draw call.
/// </summary>
internal sealed class ObjReader : MeshReaderBase
{
  /// <summary>
  /// Holds one packed color per v line, in the same order as _positions; -1 marks a line without a
  /// full RGB.
  /// </summary>
  private ArrayList<long> _colors;
  /// <summary>
  /// Maps the resolved index combination plus smoothing group to a builder vertex index, so
  /// repeated corners share one vertex.
  /// </summary>
  private ConfigHashMap<IntVector4, int> _vertexMap;
  /// <summary>
  /// Created in the constructor rather than in DoReadModel; a null value marks a name that has
  /// already been warned about.
  /// </summary>
  private IDictionaryBase<string, IStyleSheet> _materials;
  private ArrayList<Vector32> _normals;
  private ArrayList<Vector3> _positions;
  private ArrayList<Vector2f> _texCoords;
  private MeshBuilder _builder;

  protected override void ReleaseResources()
  {
    _vertexMap = null;
    _materials = null;
    _normals = null;
    _positions = null;
    _texCoords = null;
    _builder = null;
    _colors = null;

    base.ReleaseResources();
  }

  protected override IModelNode DoReadModel()
  {
    // SmoothUngrouped turns off the per-face faceting that is otherwise applied below to faces
    // outside a smoothing group.
    var smoothUngrouped = (Options & ParseOptions.SmoothUngrouped) != 0;

    _positions = new ArrayList<Vector3>(1024);
    _normals = new ArrayList<Vector32>(1024);
    _texCoords = new ArrayList<Vector2f>(1024);
    _colors = new ArrayList<long>(1024);

    BinaryStream stream;
    var indices = new ArrayList<int>(1024);

    _vertexMap = new ConfigHashMap<IntVector4, int>(
      new Equality<IntVector4>(DefaultEquality<IntVector4>.Default), 1024);
    _builder = new MeshBuilder();

    // Each entry pairs an index count with the material of the range that ends there; the seed
    // entry at 0 gives the draw-call loop a predecessor for the first real entry.
    var materialRanges = new ArrayList<Pair<int, IStyleSheet>>(12);
    materialRanges.Add(Pair<int, IStyleSheet>.Create(0, null));

    stream = Source.OpenStream().CreateReadAhead(65536, 16);
    try
    {
      IStyleSheet material = null;
      var smoothingGroup = 0;
      var facetGroup = 0;
      var line = new CharArrayBuilder(256);
      var parser = new NumberParser();

      while (true)
      {
        // ReadLine fills line and returns a character to carry into the next line, or a negative
        // value at the end of input.
        var next = ReadLine(stream, line);

        if (line.Length > 0)
        {
          parser.Reset(line.ToString());
          parser.SkipWhitespace();

          if (parser.Match("f", true))
          {
            Edge first, second, third;

            // A face needs at least three vertices; fewer makes the file invalid.
            if (!ParseFaceVertex(parser, out first) || !ParseFaceVertex(parser, out second) ||
                !ParseFaceVertex(parser, out third))
              throw ArchiveIoException.ForInvalidFile("ModelFormat_Obj_Reader.DoReadModel", stream.Path, "OBJ", null);

            int firstIndex, lastIndex;

            // A face outside any smoothing group that has a corner without a normal index gets a
            // new negative group, so GetVertexIndex cannot merge its corners with those of other
            // faces.
            var faceted = !smoothUngrouped && smoothingGroup == 0 &&
              (first.Z == 0 || second.Z == 0 || third.Z == 0);

            if (faceted)
              smoothingGroup = facetGroup = facetGroup - 1;

            indices.Add(firstIndex = GetVertexIndex(first, smoothingGroup));
            indices.Add(GetVertexIndex(second, smoothingGroup));
            indices.Add(lastIndex = GetVertexIndex(third, smoothingGroup));

            // Extra corners are fanned out from the first one: the face 1 2 3 4 yields the
            // triangles (1,2,3) and (1,3,4).
            while (ParseFaceVertex(parser, out second))
            {
              indices.Add(firstIndex);
              indices.Add(lastIndex);
              indices.Add(lastIndex = GetVertexIndex(second, smoothingGroup));
            }

            if (faceted)
              smoothingGroup = 0;
          }
          else if (parser.Match("vt", true))
          {
            parser.SkipWhitespace();
            var u = (float) parser.ParseNumber();
            parser.SkipWhitespace();

            float v;
            if (!parser.AtEnd)
              v = (float) parser.ParseNumber();
            else
              v = 0f;

            // V is stored as 1 - v, and a missing v counts as 0, so it is stored as 1.
            _texCoords.Add(new Vector2f(u, 1f - v));
          }
          else if (parser.Match("vn", true))
          {
            parser.SkipWhitespace();
            var x = (float) parser.ParseNumber();
            parser.SkipWhitespace();
            var y = (float) parser.ParseNumber();
            parser.SkipWhitespace();
            var z = (float) parser.ParseNumber();

            _normals.Add(new Vector32(x, y, z));
          }
          else if (parser.Match("v", true))
          {
            parser.SkipWhitespace();
            var x = parser.ParseNumber();
            parser.SkipWhitespace();
            var y = parser.ParseNumber();
            parser.SkipWhitespace();
            var z = parser.ParseNumber();

            _positions.Add(new Vector3(x, y, z));

            parser.SkipWhitespace();

            if (!parser.AtEnd)
            {
              var red = (float) parser.ParseNumber();
              parser.SkipWhitespace();

              if (!parser.AtEnd)
              {
                var green = (float) parser.ParseNumber();
                parser.SkipWhitespace();
                var blue = (float) parser.ParseNumber();

                // A colored v line needs red, green and blue; a single extra value is recorded as
                // no color, -1.
                _colors.Add(PackedColor.FromFloats(red, green, blue, 1f));
              }
              else
              {
                _colors.Add(-1L);
              }
            }
            else
            {
              _colors.Add(-1L);
            }
          }
          else if (parser.Match("s", true))
          {
            parser.SkipWhitespace();

            // Both "s off" and "s 0" end smoothing; any other integer selects that group.
            if (parser.Match("off", true))
              smoothingGroup = 0;
            else
              smoothingGroup = (int) parser.ParseIntegerValue(NumberStyle.Default);
          }
          else if (parser.Match("mtllib", true))
          {
            // The current material's range is closed before the material is reset, because the new
            // library replaces the loaded names.
            materialRanges.Add(Pair<int, IStyleSheet>.Create(indices.Count, material));
            material = null;

            parser.SkipWhitespace();

            var fileName = parser.ToString();
            var materialPath = FilePath.TryParse(fileName);

            if (materialPath != null)
            {
              // A material file is resolved only when Source.IsFlagged, relative to the source's
              // parent folder, and only if that file exists.
              if (Source.IsFlagged)
              {
                materialPath = Source.Path.Parent().Combine(materialPath);

                if (!PathExtensions.IsFile(materialPath))
                  materialPath = null;
              }
              else
              {
                materialPath = null;
              }
            }

            if (materialPath == null)
            {
              Warn(ConfigMessageFactory.Create(TextBuilder.Concat("Cannot resolve material file: ", fileName),
                ConfigMessageKind.Warning));
              // A library that cannot be resolved still clears the loaded materials, so later
              // usemtl names resolve to null and produce warnings.
              _materials.Clear();
            }
            else
            {
              LoadMaterials(materialPath);
            }
          }
          else if (parser.Match("usemtl", true))
          {
            // The previous material's range ends at the current index count before the new one
            // begins.
            materialRanges.Add(Pair<int, IStyleSheet>.Create(indices.Count, material));

            parser.SkipWhitespace();

            string materialName;
            if (parser.AtEnd)
              materialName = "default";
            else
              materialName = parser.ToString();

            material = _materials.GetValueOrDefault(materialName, null);

            // A missing name other than "default", in any letter case, warns only once, because
            // storing null under it makes ContainsKey true the next time.
            if (material == null && StringUtil.ToLower(materialName) != "default" &&
                !_materials.ContainsKey(materialName))
            {
              _materials.SetValue(materialName, null);
              Warn(ConfigMessageFactory.Create(TextBuilder.Concat("Cannot resolve material name: ", materialName),
                ConfigMessageKind.Warning));
            }
          }
        }

        line.Clear();

        if (next < 0)
          break;

        line.Append((char) next, 1);
      }

      // This closing entry ends the last material's range at the total index count.
      materialRanges.Add(Pair<int, IStyleSheet>.Create(indices.Count, material));

      var indexArray = indices.ToArray();
      var mesh = _builder.BuildMesh();

      PrepareMesh(mesh, indexArray);
      PrepareMesh(mesh);
      ApplyTransform(mesh);
      UpdateBounds(mesh);
      PrepareMesh(mesh, indexArray, PrimitiveRange.IndexedTriangles(0, indexArray.Length, 0));

      var geometry = GeometryBase.CreateFromData(mesh, indexArray);
      var model = new ModelNode(Name, ScanFlags.None);

      if (Source.IsFlagged)
        model.DisplayName = Source.Path.BeforeLast('.').Name;

      // The material of a range sits on the entry that closes it. For example, usemtl A at 0
      // indices, usemtl B at 30 and the end at 60 give (0,null),(0,null),(30,A),(60,B), so A
      // covers indices 0 to 29 and B covers 30 to 59, while the empty first range is skipped.
      for (var rangeIndex = 1; rangeIndex < materialRanges.Count; rangeIndex++)
      {
        var previous = materialRanges.GetAt(rangeIndex - 1);
        var current = materialRanges.GetAt(rangeIndex);

        if (current.First - previous.First != 0)
          model.AddDrawCall(new DrawCall(geometry,
            PrimitiveRange.IndexedTriangles(previous.First, current.First - previous.First, 0),
            current.Second == null ? DefaultMaterial : current.Second, ViewFlags.Visible, 0));
      }

      // The working lists are dropped once the model exists; ReleaseResources clears the same
      // fields on disposal.
      _colors = null;
      _vertexMap = null;
      _materials = null;
      _normals = null;
      _positions = null;
      _texCoords = null;
      _builder = null;

      return model;
    }
    catch (ParseException ex)
    {
      throw ArchiveIoException.ForInvalidFile("ModelFormat_Obj_Reader.DoReadModel", stream.Path, "OBJ", ex.Message);
    }
    finally
    {
      stream.Dispose();
    }
  }

  internal ObjReader(IFlagged source)
    : base(source, FormatBase.ObjNode.Title)
  {
    _materials = new ConfigHashMap<string, IStyleSheet>(StringUtil.KeyEquality, StringUtil.KeyHash, 12);
  }

  /// <summary>
  /// Reads three numbers and clamps each one to the range 0 to 1; for example, "1.5 0.5 -1" gives
  /// (1, 0.5, 0) with alpha 1.
  /// </summary>
  private static Color ParseColor(NumberParser parser)
  {
    var red = MathUtil.Clamp(ParseFloat(parser), 0f, 1f);
    var green = MathUtil.Clamp(ParseFloat(parser), 0f, 1f);
    var blue = MathUtil.Clamp(ParseFloat(parser), 0f, 1f);

    return new Color(red, green, blue, 1f);
  }

  private static float ParseFloat(NumberParser parser)
  {
    parser.SkipWhitespace();

    return (float) parser.ParseNumber();
  }

  /// <summary>
  /// Parses one face corner as position[/texCoord][/normal], with absent parts set to 0, and
  /// returns false only at the end of the line. "3" gives (3,0,0), "3/4" gives (3,4,0), "3//5"
  /// gives (3,0,5) and "3/4/5" gives (3,4,5).
  /// </summary>
  private static bool ParseFaceVertex(NumberParser parser, out Edge vertex)
  {
    parser.SkipWhitespace();

    if (parser.AtEnd)
    {
      vertex = Edge.Zero;
      return false;
    }

    var position = (int) parser.ParseIntegerValue(NumberStyle.Default);
    int texCoord, normal;

    if (parser.Match("/", true))
    {
      if (parser.Match("/", true))
      {
        texCoord = 0;
        normal = (int) parser.ParseIntegerValue(NumberStyle.Default);
      }
      else
      {
        texCoord = (int) parser.ParseIntegerValue(NumberStyle.Default);

        if (parser.Match("/", true))
        {
          normal = (int) parser.ParseIntegerValue(NumberStyle.Default);
        }
        else
        {
          // A digit directly after the texture index is parsed as a normal index; any other
          // character leaves the normal at 0.
          normal = parser.Peek(0);

          if (normal >= '0' && normal <= '9')
            normal = (int) parser.ParseIntegerValue(NumberStyle.Default);
          else
            normal = 0;
        }
      }
    }
    else
    {
      texCoord = normal = 0;
    }

    vertex = new Edge(position, texCoord, normal);

    return true;
  }

  /// <summary>
  /// Parses an MTL file in one pass. Attributes seen since the last newmtl are held in locals,
  /// written to that material when the next newmtl or the end of the file arrives, and then reset
  /// to their defaults.
  /// </summary>
  private void LoadMaterials(FilePath path)
  {
    _materials.Clear();

    DocCommentParser lines;
    Material material = null;
    var ambient = Color.Empty;
    var diffuse = Color.Empty;
    var specular = Color.Empty;
    var transmission = Color.Empty;
    var dissolve = 1f;
    var sharpness = 0f;
    IScopeNode ambientMap = null;
    IScopeNode diffuseMap = null;
    IScopeNode specularMap = null;
    IScopeNode dissolveMap = null;

    lines = DocCommentParser.Parse(PathExtensions.ReadAllText(path, SingleByteEncoding.Windows1252, false));

    // The loop runs one step past the last line with a null parser, so the final material is
    // written too.
    for (var lineIndex = 0; lineIndex <= lines.LineCount; lineIndex++)
    {
      NumberParser parser;

      if (lineIndex == lines.LineCount)
        parser = null;
      else
        (parser = NumberParser.Create(lines.GetLine(lineIndex))).SkipWhitespace();

      if (parser == null || parser.Match("newmtl", true))
      {
        if (material != null)
        {
          // A dissolve value other than 1 without a map becomes a uniform texture, which is
          // dropped if it equals plain white.
          if (dissolveMap == null && MathUtil.DiffersFrom(dissolve, 1f))
          {
            dissolveMap = TextureSource.FromPackedColor(PackedColor.FromFloats(dissolve, dissolve, dissolve, 1f), true);

            if (dissolveMap.Equals(TextureSource.White))
              dissolveMap = null;
          }

          // Diffuse takes precedence over ambient for both the color and the map; ambient is used
          // only when diffuse is unset.
          material.BaseColor.Value = diffuse.Equals(Color.Empty) ? ambient : diffuse;
          material.BaseColor.Texture = diffuseMap == null ? ambientMap : diffuseMap;
          // Sharpness, already clamped to 0 to 1000, is scaled to 0 to 1; for example, 250 gives a
          // glossiness of 0.25.
          material.Glossiness.Value = sharpness / 1000f;
          material.Opacity.Texture = dissolveMap;
          material.Reflectivity.Value = specular;
          material.Reflectivity.Texture = specularMap;
          material.Translucency.Value = transmission;

          ambient = Color.Empty;
          diffuse = Color.Empty;
          specular = Color.Empty;
          transmission = Color.Empty;
          dissolve = 1f;
          sharpness = 0f;
          ambientMap = null;
          diffuseMap = null;
          specularMap = null;
          dissolveMap = null;
        }

        if (parser != null)
        {
          parser.SkipWhitespace();

          var materialName = parser.ToString();

          // A repeated material name replaces the earlier material in the map.
          _materials.SetValue(materialName, material = new Material());
        }
      }
      else if (parser.Match("map_Ka", true))
      {
        ambientMap = ParseTexture(parser, true);
      }
      else if (parser.Match("map_Kd", true))
      {
        diffuseMap = ParseTexture(parser, true);
      }
      else if (parser.Match("map_Ks", true))
      {
        specularMap = ParseTexture(parser, true);
      }
      else if (parser.Match("map_d", true))
      {
        // Dissolve maps load as linear, while the color maps above load as sRGB.
        dissolveMap = ParseTexture(parser, false);
      }
      else if (parser.Match("Ka", true))
      {
        ambient = ParseColor(parser);
      }
      else if (parser.Match("Kd", true))
      {
        diffuse = ParseColor(parser);
      }
      else if (parser.Match("Ks", true))
      {
        specular = ParseColor(parser);
      }
      else if (parser.Match("Tf", true))
      {
        transmission = ParseColor(parser);
      }
      else if (parser.Match("d", true))
      {
        dissolve = MathUtil.Clamp(ParseFloat(parser), 0f, 1f);
      }
      else if (parser.Match("sharpness", true))
      {
        sharpness = MathUtil.Clamp(ParseFloat(parser), 0f, 1000f);
      }
    }
  }

  /// <summary>
  /// The rest of the line is taken as the texture name.
  /// </summary>
  private IScopeNode ParseTexture(NumberParser parser, bool colorSpaceSrgb)
  {
    parser.SkipWhitespace();

    return LoadTexture(parser.ToString(), colorSpaceSrgb, null);
  }

  /// <summary>
  /// Negative OBJ indices count back from the end of their list, so -1 with 10 positions becomes
  /// 10. The key uses these resolved values plus the smoothing group, so relative and absolute
  /// references to the same data share one vertex.
  /// </summary>
  private int GetVertexIndex(Edge vertex, int smoothingGroup)
  {
    var key = Converter.ToVector(new Edge(vertex.X < 0 ? vertex.X + _positions.Count + 1 : vertex.X, vertex.Y < 0 ? vertex.Y + _texCoords.Count + 1 : vertex.Y, vertex.Z < 0 ? vertex.Z + _normals.Count + 1 : vertex.Z), smoothingGroup);
    int index;

    if ((index = _vertexMap.GetValueOrDefault(key, -1)) < 0)
    {
      // A new vertex takes the builder's current count as its index and receives only the parts
      // whose index is positive, since 0 means absent.
      _vertexMap.SetValue(key, index = _builder.Count);

      int element;

      if ((element = vertex.X) < 0)
        element += _positions.Count + 1;

      if (element > 0)
        _builder.AddNormal(_positions.GetAt(element - 1)).AddColor(_colors.GetAt(element - 1));

      if ((element = vertex.Y) < 0)
        element += _texCoords.Count + 1;

      if (element > 0)
        _builder.AddTexCoord(_texCoords.GetAt(element - 1));

      if ((element = vertex.Z) < 0)
        element += _normals.Count + 1;

      if (element > 0)
        _builder.AddPosition(_normals.GetAt(element - 1));

      _builder.FinishVertex();
    }

    return index;
  }
}
