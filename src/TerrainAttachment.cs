/// <summary>
/// Something attached to a terrain tile that the view draws while it is enabled, such as plant
/// settings.
/// </summary>
internal interface TerrainAttachment
{
    bool IsEnabled { get; }
}
