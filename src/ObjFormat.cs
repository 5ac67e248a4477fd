/// <summary>
/// Registers the Wavefront OBJ format. It matches the extension "obj" only in non-strict mode and
/// tests names the same way, and it supplies ObjReader for reading and ObjModelWriter for writing.
/// </summary>
internal sealed class ObjFormat : FormatBase
{
  public override bool Matches(string extension, bool strict = false)
  {
    return !strict && extension == "obj";
  }

  public override bool ContainsName(string name)
  {
    return Matches(name, false);
  }

  protected override IDisposableSession CreateReader(IFlagged source)
  {
    return new ObjReader(source);
  }

  protected override Drawing CreateWriter(FilePath path, IModelNode model)
  {
    return new ObjModelWriter(path, model);
  }

  internal ObjFormat()
    : base("OBJ", "Wavefront OBJ", "model/obj", false)
  {
    AddChild(FormatBase.ModelFormats);
  }
}
