/// <summary>
/// Reads a glTF model by opening the source as UTF-8 text, parsing the whole buffer into an array
/// tree, and passing that tree to GltfModelBuilder to build the model node. A ParseException is
/// turned into a read error about malformed JSON.
/// </summary>
internal sealed class GltfModelReader : ModelReaderBase
{
  public override ConfigValue GetConfigValue() => ConfigValue.EmptyValue;

  protected override IModelNode DoReadModel()
  {
    ArrayReader rootNode;
    try
    {
      using (var stream = Source.OpenStream())
      using (var reader = stream.CreateTextReader(TextEncoding.Utf8))
      {
        rootNode = ArrayBuilder.Parse(reader.ToBuffer());
      }
    }
    catch (ParseException)
    {
      throw GltfFormat.CreateReadError("ModelFormat_Gltf_Reader.DoReadModel",
        Source, false, "malformed JSON data");
    }

    return new GltfModelBuilder(Source, rootNode, null, ShapeIndexEntry.Empty).Build();
  }

  internal GltfModelReader(IFlagged source)
    : base(source, ParseOptions.None)
  {}
}
