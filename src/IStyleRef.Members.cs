internal partial interface IStyleRef
{
}
