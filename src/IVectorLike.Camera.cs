/// <summary>The names under which camera paths add keys: a value, or a point of three coordinates.</summary>
internal partial interface IVectorLike
{
    IVectorLike AddKey(double value) => Add(value);

    IVectorLike AddKey(double x, double y, double z) => Add(x, y, z);
}
