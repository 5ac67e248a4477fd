/*
 * Wraps an encoded image stream held as bytes. The constructor reads only the stream header to get
 * the pixel format, then fingerprints the whole stream into an id whose two halves are combined
 * into the hash. Enter and CreateTextureBuffer decode the bytes again on every call.
 */
using System;

sealed partial class TexelTexture : TextureSource {
	private readonly Guid128 streamId;
	private readonly PixelFormat format;
	private readonly Int32 hash;
	private readonly sbyte[] stream;
	public override ConfigValue ToConfig() =>
		TextureSchema.Instance.Types().Texels.CreateConfig().NewInstance().SetChild("source", SampleLevel.FromConfigEmbedded(stream)).Resolve(this);
	public override PixelFormat Format =>
		format;
	public override Int32 GetHashCode() =>
		hash;
	public override ColorBuffer Enter() {
		// The decoded level is disposed in finally even if writing into the new pixel buffer
		// throws; the buffer returned is the one created here.
		SampleLevel level = CreateTextureBuffer();
		try {
			ColorBuffer pixels = ColorBuffer.Create(level.Width, level.Height);
			level.WriteRegion(pixels, 0, 0);
			return pixels;
		} finally {
			level.Dispose();
		}
	}
	public override SampleLevel CreateTextureBuffer() =>
		SampleLevel.Read(MemoryDataStream.FromBytes(stream), true);
	internal TexelTexture(sbyte[] bytes) {
		stream = bytes;
		Int32 hashCode;
		try {
			format = SampleLevel.ReadInfoStream(MemoryDataStream.FromBytes(bytes)).Frame;
		} catch (ArchiveIoException x) {
			TinmanException.ReportImpossible("ModelTexture_Texels.ModelTexture_Texels", x);
			return;
		}
		// The id is taken from a digest of the stream bytes computed by BlockProcessorBase.
		streamId = Guid128.FromBytes(BlockProcessorBase.Create().Copy().UpdateBytes(stream, 0, -1).ToByteArray(null, 0), 0);
		hashCode = 37401967;
		hashCode = HashCodeCombiner.CombineLong(streamId.High, hashCode);
		hashCode = HashCodeCombiner.CombineLong(streamId.Low, hashCode);
		hash = hashCode;
	}
}
