internal interface IBufferView
{
}
