/// <summary>Marks the device resources that are sampled or drawn into as whole surfaces: render targets and cube textures.</summary>
internal interface ISurfaceResource
{
}
