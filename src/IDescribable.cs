/// <summary>An object that can describe itself in diagnostics.</summary>
internal interface IDescribable
{
    /// <summary>Reports what is wrong with the object to <paramref name="errors"/>; by default nothing.</summary>
    void Accept(ErrorCollector errors)
    {
    }
}
