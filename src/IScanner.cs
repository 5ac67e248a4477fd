/// <summary>
/// Prepares from a ByteBuffer range and scans a rectangle of one, with a Count.
/// </summary>
internal interface IScanner
{
	int Count { get; }

	void Prepare(ByteBuffer buffer, int offset, int length);

	int Scan(ByteBuffer buffer, int x, int y, int width, int height);
}
