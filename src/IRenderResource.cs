internal interface IRenderResource
{
}
