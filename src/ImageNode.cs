internal abstract class ImageNode
{
}
