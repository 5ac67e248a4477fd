internal interface ISerializable
{
}
