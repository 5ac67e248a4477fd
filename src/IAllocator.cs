internal interface IAllocator
{
}
