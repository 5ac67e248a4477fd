/// <summary>A store whose pages are guarded by one lock, taken with Enter and released with Exit.</summary>
internal interface IPagedStorage
{
    void Enter();

    void Exit();
}
