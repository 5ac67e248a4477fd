internal interface IScalarHolder
{
}
