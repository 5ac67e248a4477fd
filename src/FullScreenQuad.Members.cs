internal sealed partial class FullScreenQuad
{
    /// <summary>Draws the quad's triangle strip with the device's current effect and targets.</summary>
    public void Draw()
    {
        range.ApplyTo(device.State);
        device.DrawGroup(group);
    }

    public void Render() => Draw();
}
