/// <summary>
/// Something that is started once and can be joined until it is done.
/// </summary>
internal interface IJoinable
{
    void Start();
    bool Join(bool wait = true);
}
