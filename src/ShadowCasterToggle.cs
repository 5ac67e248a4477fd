/// <summary>Whether the surfaces draw the shadow-caster state (On) or the scene state (Off).</summary>
internal enum ShadowCasterToggle
{
    Off = 0,
    On = 1,
}
