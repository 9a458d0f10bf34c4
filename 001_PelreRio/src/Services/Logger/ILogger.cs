namespace PelreRio.Services.Logger
{
    /// <summary>
    /// Marks the logger that sends events on to App Center and Firebase.
    /// </summary>
    public interface ILogger
    {
    }
}
