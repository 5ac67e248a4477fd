internal class ValueDescriptor
{
}
