/// <summary>
/// The atmosphere parameters of the last rendered frame.
/// </summary>
internal struct AtmosphereInfo
{
    public float Density;
    public float Scattering;
    public float Turbidity;
    public float Exposure;
    public float SunIntensity;
    public float Haze;
}
