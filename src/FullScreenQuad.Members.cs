internal sealed partial class FullScreenQuad
{
    /// <summary>Draws the quad's triangle strip with the device's current effect and targets: the group is bound for the draw, then unbound.</summary>
    public void Draw()
    {
        device.DrawGroup(group);
        range.ApplyTo(device.State);
        device.DrawGroup(null);
    }

    public void Render() => Draw();
}
