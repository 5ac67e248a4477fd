/// <summary>Marks an object that takes part in the per-frame run of its host.</summary>
internal interface IRunnable
{
}
