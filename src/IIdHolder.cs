internal interface IIdHolder
{
}
