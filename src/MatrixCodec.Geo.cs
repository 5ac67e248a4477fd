internal static partial class MatrixCodec
{
    /// <summary>The config form of a Matrix3, under the name the raster schemas use.</summary>
    public static IBinder<Matrix3> Matrix3Format => Default;
}
