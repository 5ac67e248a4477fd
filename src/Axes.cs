using System;

/// <summary>
/// Axis bits, where All = 7 is X | Y | Z.
/// </summary>
[Flags]
internal enum Axes
{
	None = 0, X = 1, Y = 2, Z = 4, All = 7,
	// Image reading: Buffered (X, as JpegImageReader and BufferForwarder test it) asks readers for
	// rows, and Vertical, the same bit, for them in image order (a GIF de-interlaces); Sequential
	// (what the TIFF reader reads its GeoKeys under), Georeference and Coordinates are Spatial, the
	// georeference request; the rest select the metadata that image sources resolve.
	Vertical = X, Buffered = X, Sequential = Spatial, Georeference = Spatial, Coordinates = Spatial, Data = 128, Spatial = 256
}
