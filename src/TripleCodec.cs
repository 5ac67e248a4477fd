/// <summary>
/// Serializes a BlockLoadJob by handing each field to its own codec in a fixed order: first,
/// second, third, both when writing and when reading. The stream thus holds the three encodings
/// back to back, and Size is their sum.
/// </summary>
internal sealed class TripleCodec<T0, T1, T2> : IKeyComparer< BlockLoadJob<T0, T1, T2> >
{
  private readonly IKeyComparer<T0> firstCodec;
  private readonly IKeyComparer<T1> secondCodec;
  private readonly IKeyComparer<T2> thirdCodec;

  public int Size
  {
    // Size
    get
    {
      return firstCodec.Size + secondCodec.Size + thirdCodec.Size;
    }
  }

  public BlockLoadJob<T0, T1, T2> Read( BinaryStream stream )
  { // Decode
    T0 first = firstCodec.Read( stream );
    T1 second = secondCodec.Read( stream );
    T2 third = thirdCodec.Read( stream );
    return BlockLoadJob<T0, T1, T2>.Create( first, second, third );
  }

  public void Write( BinaryStream stream, BlockLoadJob<T0, T1, T2> value )
  {
    firstCodec.Write( stream, value.First );
    secondCodec.Write( stream, value.Second );
    thirdCodec.Write( stream, value.Third );
  }
}
