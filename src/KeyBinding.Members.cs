internal partial struct KeyBinding
{
}
