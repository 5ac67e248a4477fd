/*
 * Value types that ShaderEffectBase creates from its Add calls and keeps in its collections. One
 * kind pairs a pass with a parsed shader, one is the parsed shader itself, one records a define,
 * undefine or sampler, and one records a vertex attribute binding. The shader type can print
 * itself in the same text layout that ShaderEffectBase parses.
 */
using System;

[TestHook]
[Inline]
[Flag]
internal partial struct ShaderEntry : IComparable<ShaderEntry>, IEquatable<ShaderEntry>
{
  public readonly int Pass;

  public readonly ShaderSpec Shader;

  internal ShaderEntry(int pass, ShaderSpec shader)
  {
    Pass = pass;
    Shader = shader;
  }
}

[TestHook]
[Inline]
[Flag]
internal struct ShaderSpec : IComparable<ShaderSpec>, IEquatable<ShaderSpec>
{
  public readonly string Directory;

  public readonly string Name;

  public readonly int Stage;

  /// <summary>
  /// Orders by stage first, then directory, then name, so all vertex shaders (stage 0) sort before
  /// all pixel shaders (stage 4) whatever their names.
  /// </summary>
  public int CompareTo(ShaderSpec other)
  {
    int result;

    if ((result = ArrayUtil.Compare(Stage, other.Stage)) != 0)
    {
      return result;
    }
    if ((result = StringUtil.Compare(Directory, other.Directory)) != 0)
    {
      return result;
    }
    if ((result = StringUtil.Compare(Name, other.Name)) != 0)
    {
      return result;
    }
    return 0;
  }

  public bool Equals(ShaderSpec other)
  {
    return Directory == other.Directory && Name == other.Name && Stage == other.Stage;
  }

  /// <summary>
  /// Writes stage code, name and directory separated by " | ", the layout ParseShaderSpec reads,
  /// using the same six stage codes; a stage outside 0..5 prints "?".
  /// </summary>
  public override string ToString()
  {
    CharArrayBuilder builder = new CharArrayBuilder(32);

    switch (Stage)
    {
      case 0:
        builder.Append("VS");
        break;

      case 1:
        builder.Append("TP");
        break;

      case 2:
        builder.Append("TV");
        break;

      case 3:
        builder.Append("GS");
        break;

      case 4:
        builder.Append("PS");
        break;

      case 5:
        builder.Append("CS");
        break;

        default:
          builder.Append("?");
          break;
    }
    builder.Append(" | ").Append(Name).Append(" | ").Append(Directory);

    return builder.ToString();
  }

  internal ShaderSpec(string directory, string name, int stage)
  {
    Directory = directory;
    Name = name;
    Stage = stage;
  }
}

[TestHook]
[Inline]
[Flag]
internal struct ShaderDefinition : IEquatable<ShaderDefinition>
{
  public readonly string Name;

  public readonly string Value;

  /// <summary>
  /// ShaderEffectBase sets Kind to -1 for an undefine, 0 for a define and 1 for a sampler, where
  /// Value holds the optional texture name.
  /// </summary>
  public readonly int Kind;

  public bool Equals(ShaderDefinition other)
  {
    return Name == other.Name && Value == other.Value && Kind == other.Kind;
  }

  internal ShaderDefinition(int kind, string name, string value)
  {
    Name = name;
    Value = value;
    Kind = kind;
  }
}

[TestHook]
[Inline]
[Flag]
internal struct VertexAttributeBinding : IEquatable<VertexAttributeBinding>
{
  public readonly int Count;

  public readonly int Stream;

  public readonly int Offset;

  public readonly string Name;

  public readonly Direction2 Format;

  public bool Equals(VertexAttributeBinding other)
  {
    return Count == other.Count && Stream == other.Stream && Offset == other.Offset && Name == other.Name && Format == other.Format;
  }

  internal VertexAttributeBinding(string name, int stream, Direction2 format, int offset, int count)
  {
    Name = name;
    Stream = stream;
    Format = format;
    Offset = offset;
    Count = count;
  }
}
