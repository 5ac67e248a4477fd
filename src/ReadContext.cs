internal class ReadContext
{
}
