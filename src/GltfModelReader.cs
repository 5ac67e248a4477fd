internal sealed class GltfModelReader : ModelReaderBase
{
  public override ConfigValue GetConfigValue() => ConfigValue.EmptyValue;

  protected override IElementNode2 DoReadModel()
  {
    ArrayReader rootNode;
    try
    {
      rootNode = ArrayBuilder.Parse(Source.OpenStream().CreateTextReader(TextEncoding.Utf8).ToBuffer());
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
