internal class ImageDefaults
{
}
