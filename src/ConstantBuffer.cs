internal sealed partial class ConstantBuffer : ICloneable<ConstantBuffer>
{
    /// <summary>
    /// Starts at -1 from the constructor until a caller assigns it; Clone carries the value over.
    /// </summary>
    public int BindingPoint;
    public readonly string Name;
    internal readonly IIndexedList<ShaderVariable> variables;

    public IReadOnlyList<ShaderVariable> Variables
    {
        get { return variables; }
    }

    public int TotalSize
    {
        // The end of the last variable is taken as the total, so this is the full size only when
        // variables are added in ascending offset order; e.g. a last variable at offset 48 with
        // size 16 gives 64, and an empty buffer gives 0.
        get { return variables.Length == 0 ? 0 : variables.GetAt(variables.Length - 1).Offset + variables.GetAt(variables.Length - 1).Size; }
    }

    public ConstantBuffer(string name)
    {
        this.Name = name;
        this.variables = new ArrayList<ShaderVariable>(12);
        this.BindingPoint = -1;
    }

    public ConstantBuffer Clone()
    {
        // The clone gets its own list but holds the same ShaderVariable instances, whose fields
        // are all readonly.
        ConstantBuffer dest = new ConstantBuffer(this.Name);
        dest.BindingPoint = this.BindingPoint;
        dest.variables.AddRange(this.variables);
        return dest;
    }

    public ShaderVariable FindVariable(string name)
    {
        // Linear search by exact ordinal name; the first match wins and null means no variable has
        // that name.
        for (int i = 0; i < variables.Length; i++)
        {
            ShaderVariable dvar = variables.GetAt(i);
            if (name == dvar.Name)
                return dvar;
        }

        return null;
    }

    public override string ToString()
    {
        CharArrayBuilder dest = new CharArrayBuilder(32);

        dest.Append("cbuffer ").Append(Name).Append(1).Append('{', 1);
        for (int i = 0; i < variables.Length; i++)
            dest.Append(1).Append("  ").Append(variables.GetAt(i));
        dest.Append(1).Append('}', 1);
        return dest.ToString();
    }

    /// <summary>
    /// Variables are compared position by position through IsSameAs, so the same variables in a
    /// different order do not match.
    /// </summary>
    internal bool MatchesLayout(ConstantBuffer other)
    {
        if (ReferenceEquals(other, this))
            return true;

        if ((object)other == null)
            return false;

        if (variables.Length != other.variables.Length)
            return false;

        for (int i = 0; i < variables.Length; i++)
        {
            ShaderVariable left = variables.GetAt(i);
            ShaderVariable dest = other.variables.GetAt(i);

            if (!left.IsSameAs(dest))
                return false;
        }

        return true;
    }
}
