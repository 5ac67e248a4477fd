/// <summary>The arithmetic interface's name for composing a vector node with another vector function.</summary>
internal abstract partial class VectorFunction
{
    IVectorFunction IGenericArithmetic<Vector3, IVectorFunction>.FromVector(IVectorFunction vector) => Transform(vector);
}
