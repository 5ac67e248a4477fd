internal partial class CameraSettings
{
}
