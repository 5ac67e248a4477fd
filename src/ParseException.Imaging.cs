internal partial class ParseException
{
    /// <summary>The diagnostic of the exception in a collector of its own, to append to another.</summary>
    public ErrorCollector Errors
    {
        get
        {
            ErrorCollector errors = new ErrorCollector();
            errors.Add(Failure);
            return errors;
        }
    }
}
