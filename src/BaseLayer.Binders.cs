using System;

/// <summary>
/// The binder that reads and writes heightmap layers in configuration, under the names its callers
/// use.
/// </summary>
internal abstract partial class BaseLayer
{
    public static IBinder<ILayerCanvas> Descriptor => HeightmapFactory.Serializer.Get();

    public static IBinder<ILayerCanvas> CanvasSerializer => Descriptor;

    public static IBinder<ILayerCanvas> Serializer => Descriptor;

    public static IBinder<ILayerCanvas> Configurator => Descriptor;

    public static IBinder<ILayerCanvas> LayerType => Descriptor;
}
