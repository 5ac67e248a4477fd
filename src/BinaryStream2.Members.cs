internal sealed partial class BinaryStream2
{
    /// <summary>An int array after its count (WriteArray); null writes -1.</summary>
    public void WriteInt32Array(int[] values) => WriteArray(values);
}
