/// <summary>
/// Something that is started once and can be joined until it is done.
/// </summary>
internal interface IStartable2
{
    void Start();
    bool Join(bool wait = true);
}
