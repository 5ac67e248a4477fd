/*
 * Holds a dataset's management record: a 128-bit identifier, a vertical value range and a layout
 * mode. Decode must read the fields in exactly the order Encode writes them.
 */
using System;

internal sealed class DatasetState :

	SerializableBase

{
	internal Visibility
						Layout;

	internal Guid128	Extent;

	internal VerticalRange
						Range;


	public override ISerializable
		Decode
				(int				version,
				 BinaryStream2		stream)
	{
		Extent = Guid128.Serializer.Read (stream);

		Range = VerticalRange.Serializer.Read (stream);

		// Ten reserved bytes, which Encode writes as zeros, are read and discarded so the layout
		// byte after them is read from the right place.
		stream.ReadInt64 ();
		stream.ReadInt16 ();

		Layout = (Visibility) stream.ReadByte ();

		return
			this;
	}


	public override void
		Encode
			(int				version,
			 BinaryStream2		stream)
	{
		Guid128.Serializer.Write (stream, Extent);

		VerticalRange.Serializer.Write (stream, Range);

		stream.WriteInt64 (0L);
		stream.WriteInt16 (0);

		stream.WriteByte ((sbyte) Layout);
	}


	[Constructor]
	public DatasetState ()

		:	base (Descriptor)

	{
		Extent = Guid128.Empty;

		Range = new VerticalRange (-1000d, 9000d);

		Layout = Visibility.Full;
	}


	public static readonly ReadContext
		Descriptor = new ComponentFormatOf<DatasetState> ("Heightmap_Dataset_Mgmt", 69);
}
