internal interface Drawing
{
}
