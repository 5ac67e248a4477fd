/// <summary>The owner a shader effect description is built for.</summary>
internal class EffectHost
{
}
