internal interface IBufferOwner
{
}
