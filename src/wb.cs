/// <summary>
/// Mixes the build flags into a seed (DiagnosticsModule.MixSeed is the one the licence store gets).
/// </summary>
internal delegate long wb(long seed);
