internal class ReadContext
{
    /// <summary>Called on a static descriptor so that it, and what it registers, is set up before use.</summary>
    public void Initialize()
    {
    }

    public void Touch()
    {
    }
}
