
/// <summary>Writes the geometry of a model as Wavefront OBJ text.</summary>
internal sealed class ObjModelWriter : Operation
{
	/// <summary>
	/// The OBJ file that RunCore creates and writes.
	/// </summary>
	private FilePath file;
	/// <summary>
	/// For each geometry that has been written, its 1-based starting index for v, vt and vn lines;
	/// Edge.Zero means not written.
	/// </summary>
	private IDictionaryBase<ITypeRef, Edge> offsets;
	/// <summary>
	/// For each written geometry, bit 2 is set when it has tex coords and bit 1 when it has
	/// normals; this selects the face format.
	/// </summary>
	private IDictionaryBase<ITypeRef, int> formats;
	private IModelNode model;

	internal ObjModelWriter(FilePath file, IModelNode model)
	{
		this.file = file;
		this.model = model;
	}

	public override string Name
	{
		get
		{
			return "Model.OBJ";
		}
	}

	public override ConfigValue ToConfig()
	{
		return ConfigValue.EmptyValue;
	}

	protected override void ReleaseResources()
	{
		file = null;

		offsets = null;
		formats = null;

		model = null;
		base.ReleaseResources();
	}

	/// <summary>Writes the model as OBJ text to the target file.</summary>
	/// <param name="progress">The progress of the operation.</param>
	protected override void RunCore(IProgress progress)
	{
		// Both tables exist only during a run; Normalise must fill them before the faces are
		// written, because faces refer to the vertices by those offsets.
		offsets = new CountSet<ITypeRef, Edge>(12);
		formats = new CountSet<ITypeRef, int>(12);

		// Writes ASCII through a 64 KB buffer, creating the file.
		using (var writer = PathExtensions.OpenStream(file, FileFlags.Create, 65536).CreateWriter(SingleByteEncoding.UsAscii))
		{
			Normalise(writer, model);
			ObjTriangle(writer, model);
			writer.Flush();
		}

		offsets = null;
		formats = null;
	}

	private static void ObjTriangle(Base85Encoding code, int p0, int p1, int p2, Edge offset, int which)
	{
		code.Write("f ");
		string a = TextBuilder.FormatLong((long)(offset.X + p0), NumberStyle.IntegralNumber);
		string b = TextBuilder.FormatLong((long)(offset.X + p1), NumberStyle.IntegralNumber);
		string c = TextBuilder.FormatLong((long)(offset.X + p2), NumberStyle.IntegralNumber);

		// which is the format from Normalise: 0 writes positions only, 2 writes v/vt, 1 writes
		// v//vn, and 3 writes v/vt/vn. Each uses the matching offset component.
		if (which == 0)
		{
			code.Write(a);
			code.Write(" ");
			code.Write(b);
			code.Write(" ");
			code.Write(c);
		}
		else if (which == 2)
		{
			string ta = TextBuilder.FormatLong((long)(offset.Y + p0), NumberStyle.IntegralNumber);
			string tb = TextBuilder.FormatLong((long)(offset.Y + p1), NumberStyle.IntegralNumber);
			string tc = TextBuilder.FormatLong((long)(offset.Y + p2), NumberStyle.IntegralNumber);

			code.Write(a);
			code.Write("/");
			code.Write(ta);
			code.Write(" ");
			code.Write(b);
			code.Write("/");
			code.Write(tb);
			code.Write(" ");
			code.Write(c);
			code.Write("/");
			code.Write(tc);
		}
		else if (which == 1)
		{
			string tna = TextBuilder.FormatLong((long)(offset.Z + p0), NumberStyle.IntegralNumber);
			string tnb = TextBuilder.FormatLong((long)(offset.Z + p1), NumberStyle.IntegralNumber);
			string tnc = TextBuilder.FormatLong((long)(offset.Z + p2), NumberStyle.IntegralNumber);

			code.Write(a);
			code.Write("//");
			code.Write(tna);
			code.Write(" ");
			code.Write(b);
			code.Write("//");
			code.Write(tnb);
			code.Write(" ");
			code.Write(c);
			code.Write("//");
			code.Write(tnc);
		}
		else
		{
			string ta = TextBuilder.FormatLong((long)(offset.Y + p0), NumberStyle.IntegralNumber);
			string tb = TextBuilder.FormatLong((long)(offset.Y + p1), NumberStyle.IntegralNumber);
			string tc = TextBuilder.FormatLong((long)(offset.Y + p2), NumberStyle.IntegralNumber);
			string tna = TextBuilder.FormatLong((long)(offset.Z + p0), NumberStyle.IntegralNumber);
			string tnb = TextBuilder.FormatLong((long)(offset.Z + p1), NumberStyle.IntegralNumber);
			string tnc = TextBuilder.FormatLong((long)(offset.Z + p2), NumberStyle.IntegralNumber);

			code.Write(a);
			code.Write("/");
			code.Write(ta);
			code.Write("/");
			code.Write(tna);
			code.Write(" ");
			code.Write(b);
			code.Write("/");
			code.Write(tb);
			code.Write("/");
			code.Write(tnb);
			code.Write(" ");
			code.Write(c);
			code.Write("/");
			code.Write(tc);
			code.Write("/");
			code.Write(tnc);
		}

		code.Write("\n");
	}

	private void ObjTriangle(Base85Encoding code, IModelNode geometry)
	{
		for (int i = 0; i < geometry.Flags; i++)
		{
			IMemberSymbol part = geometry.GetPart(i);
			// Parts with an empty range are skipped, but their geometry was still written as
			// vertices.
			ITypeRef nx = part.Range.Count > 0 ? part.Geometry : null;

			if (nx != null)
			{
				Edge offset = offsets.GetValueOrDefault(nx, Edge.Zero);

				// Because offsets start at 1, only geometry that Normalise never recorded returns
				// Edge.Zero.
				if (!offset.Equals(Edge.Zero))
				{
					int format = formats.GetValueOrDefault(nx, 0);
					int[] indices = nx.GetIndices();

					Size2[] lines;
					Edge[] triangles;

					// Line segments and triangles from the same range are both written, each index
					// shifted by the geometry's position offset.
					if ((lines = part.Range.GetLineSegments(indices)) != null)
					{
						for (int j = 0; j < lines.Length; ++j)
						{
							int first = lines[j].Width;

							code.Write("l ");
							code.Write(TextBuilder.FormatLong((long)(offset.X + first), NumberStyle.IntegralNumber));
							code.Write(" ");
							code.Write(TextBuilder.FormatLong((long)(offset.X + lines[j].Height), NumberStyle.IntegralNumber));
							code.Write("\n");
						}
					}

					if ((triangles = part.Range.GetTriangles(indices)) != null)
					{
						for (int j = 0; j < triangles.Length; ++j)
						{
							ObjTriangle(code, triangles[j].X, triangles[j].Y, triangles[j].Z, offset, format);
						}
					}
				}
			}
		}
	}

	private void Normalise(Base85Encoding data, IModelNode geometry)
	{
		// OBJ indices are 1-based and count across the whole file, so each counter starts at 1 and
		// grows by the vertex count of each geometry. Example: a first mesh of 10 vertices with
		// tex coords gets (1, 1, 1) and leaves next at (11, 11, 1).
		Edge next = new Edge(1, 1, 1);

		for (int j = 0; j < geometry.Flags; ++j)
		{
			ITypeRef part = geometry.GetPart(j).Geometry;

			// A geometry shared by several parts is written once; later parts reuse its recorded
			// offsets.
			if (part != null && !offsets.ContainsKey(part))
			{
				Mesh mesh = part.GetVertexData();
				DoubleVec3 positions = (DoubleVec3)mesh.GetDoubleAttribute(VertexAttribute.Position);
				FloatVec2 texCoords = (FloatVec2)mesh.GetFloatAttribute(VertexAttribute.TexCoord);
				FloatVec3 normals = (FloatVec3)mesh.GetFloatAttribute(VertexAttribute.Normal);
				long[] colors = mesh.GetColors(VertexAttribute.Color);

				offsets.SetValue(part, next);

				int k = 0;
				next = next.Add(mesh.VertexCount, 0, 0);

				for (int l = 0; l < mesh.VertexCount; ++l)
				{
					Vector3 node = positions.GetVector(l);

					data.Write("v ");
					data.Write(TextBuilder.FormatDouble(node.X, NumberStyle.DoublePrecision));
					data.Write(" ");
					data.Write(TextBuilder.FormatDouble(node.Y, NumberStyle.DoublePrecision));
					data.Write(" ");
					data.Write(TextBuilder.FormatDouble(node.Z, NumberStyle.DoublePrecision));

					// Vertex colors are appended after x, y and z as red, green and blue floats.
					if (colors != null)
					{
						long color = colors[l];

						data.Write(" ");
						data.Write(TextBuilder.FormatDouble(PackedColor.GetRedFloat(color), NumberStyle.SinglePrecision));
						data.Write(" ");
						data.Write(TextBuilder.FormatDouble(PackedColor.GetGreenFloat(color), NumberStyle.SinglePrecision));
						data.Write(" ");
						data.Write(TextBuilder.FormatDouble(PackedColor.GetBlueFloat(color), NumberStyle.SinglePrecision));
					}

					data.Write("\n");
				}

				if (texCoords != null)
				{
					k |= 2;
					next = next.Add(0, mesh.VertexCount, 0);

					for (int l = 0; l < mesh.VertexCount; ++l)
					{
						Vector2f tu = texCoords.GetVec2(l);

						data.Write("vt ");
						data.Write(TextBuilder.FormatDouble(tu.X, NumberStyle.SinglePrecision));
						data.Write(" ");
						// V is flipped because OBJ puts the texture origin at the bottom.
						data.Write(TextBuilder.FormatDouble(1f - tu.Y, NumberStyle.SinglePrecision));
						data.Write("\n");
					}
				}

				if (normals != null)
				{
					k |= 1;
					next = next.Add(0, 0, mesh.VertexCount);

					for (int l = 0; l < mesh.VertexCount; ++l)
					{
						Vector32 normal = normals.GetVec3(l);

						data.Write("vn ");
						data.Write(TextBuilder.FormatDouble(normal.X, NumberStyle.SinglePrecision));
						data.Write(" ");
						data.Write(TextBuilder.FormatDouble(normal.Y, NumberStyle.SinglePrecision));
						data.Write(" ");
						data.Write(TextBuilder.FormatDouble(normal.Z, NumberStyle.SinglePrecision));
						data.Write("\n");
					}
				}

				formats.SetValue(part, k);
			}
		}
	}
}
