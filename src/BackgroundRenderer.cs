using System;

/// <summary>
/// Draws the view's background: a solid fill, an image or the environment map, each as one
/// full-screen pass of its technique.
/// </summary>
internal sealed class BackgroundRenderer : DisposableBase
{
    /// <summary>
    /// The state of a background pass.
    /// </summary>
    internal sealed class BackgroundTechnique
    {
        public readonly LightingState Lighting = new LightingState();
        public readonly CameraState Camera = new CameraState();
        public long Color;
    }

    private readonly IElementNode device;
    private readonly BackgroundTechnique technique = new BackgroundTechnique();
    private int passes;

    public BackgroundRenderer(IElementNode device)
    {
        this.device = device;
    }

    public BackgroundTechnique Technique
    {
        get { return this.technique; }
    }

    /// <summary>
    /// The number of passes drawn since the renderer was made.
    /// </summary>
    public int Passes
    {
        get { return this.passes; }
    }

    /// <summary>
    /// Uploads the lighting and camera state for the next pass.
    /// </summary>
    public void Start()
    {
        this.technique.Lighting.Upload(null, true);
        this.technique.Camera.Upload(null, true);
    }

    public void Run()
    {
        this.device.State.Version = 0;
        ++this.passes;
    }
}
