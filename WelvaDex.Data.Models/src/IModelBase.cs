namespace WelvaDex.Data.Models
{
    /// <summary>
    /// Marks the classes the data services exchange.
    /// </summary>
    public interface IModelBase
    {
    }
}
