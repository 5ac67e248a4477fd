/// <summary>The names under which curve readers add keys: a value, or a value and its tangent.</summary>
internal partial interface IVectorLike
{
    IVectorLike AddCurvePoint(double value) => Add(value);

    IVectorLike AddCurvePointWithTangent(double value, double tangent) => Append(value, tangent);
}
