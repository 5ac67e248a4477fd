/// <summary>Something that is started once its owner is set up.</summary>
internal interface IStartable
{
    void Start();
}
