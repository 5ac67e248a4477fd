internal sealed partial class ImageProjection
{
	/// <summary>
	/// A sky read from <paramref name="image"/>: <paramref name="mapping"/> turns azimuth and elevation into pixel
	/// coordinates (x = azimuth * X + Z, y = elevation * Y + W).
	/// </summary>
	public ImageProjection(ColorBuffer image, double scale, DoubleVector4 mapping)
	{
		this.image = image;
		this.scale = scale;
		this.mapping = mapping;
	}

	/// <summary>Keeps the sun's elevation, azimuth and diameter for Left, Top and Bottom; the image itself stays as it is.</summary>
	public override void Configure(double elevation, double azimuth, double diameter, double zoom = 1.0)
	{
		if (left != elevation || top != azimuth || bottom != diameter)
		{
			left = elevation;
			top = azimuth;
			bottom = diameter;
			NotifyChanged();
		}
	}
}
