internal class CameraSettings
{
}
