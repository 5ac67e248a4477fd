/// <summary>A buffer that tells its size in bytes (the pools' name for <see cref="IBufferView.ByteSize"/>).</summary>
internal interface IBufferInfo : IBufferView
{
    long SizeInBytes => ByteSize;
}
