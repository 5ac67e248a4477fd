/*
 * Describes one shader resource binding and decides whether its type text suits a requested
 * LayerKind by splitting that text at the first '<'. KindLabel picks a short prefix from Kind and
 * combines it with BindingPoint, and ToString builds a declaration line from the name, type text,
 * that label and the bind count.
 */
using System;

internal sealed class ResourceBinding
{
    public readonly int BindingPoint;
    public readonly int Kind;
    public readonly int BindCount;
    public int StartSlot;
    public int UsageFlags;
    public readonly string Name;
    public readonly string TypeText;

    public string KindLabel
    {
        // Kind 0 gives "cb", 1 gives "s", 3 gives "u", and any other value falls back to "t".
        get { return TextBuilder.CreateEncoder("#@").Arg(Kind == 0 ? "cb" : Kind == 1 ? "s" : Kind == 3 ? "u" : "t", (TextEscaper)null).Arg((long)this.BindingPoint, NumberStyle.Default); }
    }

    public bool IsArray
    {
        get { return TypeText.Contains("array<"); }
    }

    [HotPath]
    public bool MatchesResourceType(LayerKind type)
    {
        int offset;

        // Type text with no '<' never matches any kind.
        if ((offset = TypeText.IndexOf("<")) < 0)
            return false;

        var kind = TypeText.Substring(0, offset);
        // The value is everything after the first '<' minus the final character; e.g.
        // "texture-2d<float4>" splits into kind "texture-2d" and value "float4".
        var value = TypeText.Substring(offset + 1, TypeText.Length - offset - 2);

        if (type == LayerKind.Texture2D)
        {
            if (kind != "texture-2d" && kind != "texture-2darray" && kind != "uav-2d" && kind != "uav-2darray")
                return false;
            return value == "float" || value == "float1" || value == "float2" || value == "float3" || value == "float4";
        }
        else if(type == LayerKind.TextureCube)
        {
            if (kind != "texture-cube" && kind != "texture-cubearray")
                return false;
            return value == "float" || value == "float1" || value == "float2" || value == "float3" || value == "float4";
        }
        else if (type == LayerKind.Buffer)
        {
            // These whole type strings are checked first because their kind part carries no "-buf"
            // suffix.
            if (this.TypeText == "texture<struct>" || this.TypeText == "uav<byte>" || this.TypeText == "uav<struct>")
                return true;
            if (kind == "texture-buf" || kind == "uav-buf")
                return true;
            return false;
        }
        return false;
    }

    public override string ToString()
    {
        return TextBuilder.CreateWriter("# : #; // binding: #, count: #").Arg(Name, (TextEscaper)null).Arg(this.TypeText, (TextEscaper)null).Arg(this.KindLabel, (TextEscaper)null).Arg((long)this.BindCount, NumberStyle.Default);
    }
}
