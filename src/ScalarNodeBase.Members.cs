/// <summary>The arithmetic interface's name for composing a scalar node with a vector function.</summary>
internal abstract partial class ScalarNodeBase
{
    IScalarFunction IGenericArithmetic<double, IScalarFunction>.FromVector(IVectorFunction vector) => Transform(vector);
}
