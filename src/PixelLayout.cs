/// <summary>The configuration name of the raw image layouts (<see cref="cil"/>).</summary>
internal static class PixelLayout
{
    public static IBinder<cil> Descriptor => cil.amji;
}
