internal sealed partial class RenderPass
{
    /// <summary>A pass asking for <paramref name="requestedFlags"/> (shadows, composite); Begin keeps those the device supports.</summary>
    public RenderPass(BlendMode3 requestedFlags)
    {
        this.requestedFlags = requestedFlags;
    }
}
