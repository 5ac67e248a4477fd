internal sealed partial class ConstantBuffer
{
    /// <summary>The constant buffer id the effect assigned; -1 until assigned.</summary>
    public int Index
    {
        get { return BindingPoint; }
        set { BindingPoint = value; }
    }
}
