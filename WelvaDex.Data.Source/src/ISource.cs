namespace WelvaDex.Data.Source
{
    /// <summary>
    /// Marks the data services that Factory instantiates.
    /// </summary>
    public interface ISource
    {
    }
}
