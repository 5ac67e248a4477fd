internal abstract class BaseLayer
{
}
