namespace WelvaDex.App.Services.Interfaces
{
    /// <summary>
    /// Marker shared by the app services, so the factory can constrain on it.
    /// </summary>
    public interface IServiceBase
    {
    }
}
