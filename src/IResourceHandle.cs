internal interface IResourceHandle
{
}
