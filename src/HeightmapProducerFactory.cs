/// <summary>
/// Makes HeightmapImageLayer processors over a fixed region, layer set and stride of a canvas,
/// acquiring a fresh canvas reference for each processor; Describe reports the same four settings
/// as a configuration value.
/// </summary>
internal sealed class HeightmapProducerFactory

	:	ProducerFactory

{
	private readonly ILayerCanvas
									source;

	private readonly BufferOptions	layers;

	private readonly CubemapRect
									region;


	private readonly int			stride;


	protected override IMutableMeasurement
		CreateProcessor
			(Axes	axes)

			=>	new HeightmapImageLayer

					 (axes,
					  source.Acquire (),
					  layers,
					  region,
					  stride);


	protected override ConfigValue
		Describe ()
	{
		return
			ImageOperations.Factory.Get ().HeightmapRegionOp.CreateConfig ().NewInstance ()
				.SetConfigured ("heightmap",	source)
				.SetChild ("layer",				LayerSet.Descriptor.ToValue (layers))
				.SetChild ("region",			CubemapRect.Descriptor.ToValue (region))
				.SetLong ("stride",				(long) stride)
				.Resolve (this);
	}


	internal HeightmapProducerFactory
		(ILayerCanvas		source,
		 BufferOptions		layers,
		 CubemapRect		region,
		 int				stride)
	{
		this.source	= source;
		this.layers	= layers;
		this.region	= region;
		this.stride	= stride;
	}
}
