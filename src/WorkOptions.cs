/// <summary>The settings of a work function that its queue exposes (see <see cref="WorkQueue{T0,T1}.Options"/>).</summary>
internal sealed class WorkOptions
{
    private readonly NamedSubject function;

    internal WorkOptions(NamedSubject function)
    {
        this.function = function;
    }

    /// <summary>The domain new work runs in; null selects the pool's default group.</summary>
    public IContext Context
    {
        get
        {
            return function.Domain;
        }
        set
        {
            function.Domain = value;
        }
    }
}
