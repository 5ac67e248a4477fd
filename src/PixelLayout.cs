/// <summary>The configuration name of the raw image layouts (<see cref="RawLayout"/>).</summary>
internal static class PixelLayout
{
    public static IBinder<RawLayout> Descriptor => RawLayout.Layouts;
}
