/// <summary>
/// Holds reflected shader data as three lists (constant buffers, resource bindings and structures),
/// each created empty with room for 12 entries by the constructor. Callers read the first two
/// through read-only views and look up a binding by exact name with FindBinding, which returns the
/// first match or null. ToString writes a commented section only for each non-empty list, using
/// every element's own ToString, so an instance whose lists are all empty yields an empty string.
/// The constructor is protected in a sealed class, so instances come only from code inside this
/// type.
/// </summary>
internal sealed class ShaderReflection
{
    protected readonly IIndexedList<ConstantBuffer> constantBuffers;
    protected readonly IIndexedList<ResourceBinding> resourceBindings;
    protected readonly IIndexedList<ShaderStructure> structures;

    public IReadOnlyList<ConstantBuffer> ConstantBuffers
    {
        get { return this.constantBuffers; }
    }

    public IReadOnlyList<ResourceBinding> ResourceBindings
    {
        get { return this.resourceBindings; }
    }

    public ResourceBinding FindBinding(string name)
    {
        for (int i = 0; i < resourceBindings.Length; ++i)
        {
            ResourceBinding item = resourceBindings.GetAt(i);
            if (name == item.Name)
                return item;
        }
        return null;
    }

    public override string ToString()
    {
        CharArrayBuilder dest = new CharArrayBuilder(32);

        if (this.constantBuffers.Length > 0)
        {
            dest.Append(1).Append("// Constant buffers:").Append(1);
            for (int i = 0; i < this.constantBuffers.Length; i++)
                dest.Append(1).Append(this.constantBuffers.GetAt(i).ToString()).Append(1);
        }

        if (this.resourceBindings.Length > 0)
        {
            dest.Append(1).Append("// Resource bindings:").Append(1);
            dest.Append(1);
            for (int i = 0; i < this.resourceBindings.Length; i++)
                dest.Append(this.resourceBindings.GetAt(i).ToString()).Append(1);
        }

        if (this.structures.Length > 0)
        {
            dest.Append(1).Append("// Structures:").Append(1);
            dest.Append(1);
            for (int i = 0; i < this.structures.Length; i++)
                dest.Append(this.structures.GetAt(i).ToString()).Append(1);
        }

        return dest.ToString();
    }

    protected ShaderReflection()
    {
        this.constantBuffers = new ArrayList<ConstantBuffer>(12);
        this.resourceBindings = new ArrayList<ResourceBinding>(12);
        this.structures = new ArrayList<ShaderStructure>(12);
    }
}
