internal sealed partial class CameraState2
{
    /// <summary>A new camera is unzoomed (zoom 1, the least Zoom allows) with a 60 degree field of view.</summary>
    public CameraState2()
    {
        zoom = 1d;
        fieldOfView = 60d;
    }

    /// <summary>The count of changes so far (Version).</summary>
    public int Revision => Version;

    /// <summary>The unit view direction (Forward).</summary>
    public Vector3 Direction => Forward;

    /// <summary>Places the frame at the camera's position and basis (WriteToBasis).</summary>
    public void Update(ViewFrame frame) => WriteToBasis(frame);

    /// <summary>Writes the camera's projection to the settings (WriteToCamera).</summary>
    public void Update(CameraSettings settings) => WriteToCamera(settings);
}
