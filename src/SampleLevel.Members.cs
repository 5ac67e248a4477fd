/// <summary>The scanner view of a texel buffer: its levels are scanned and decoded together.</summary>
internal abstract partial class SampleLevel
{
    int IScanner.Count { get { return LevelCount; } }

    void IScanner.Prepare(ByteBuffer buffer, int x, int y) { BufferDecode(buffer, x, y); }
}
