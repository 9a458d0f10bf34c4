namespace PelreRio.Services.Logger
{
    /// <summary>
    /// Marks the logger that discards everything, used when tracking is denied.
    /// </summary>
    public interface IFooLogger
    {
    }
}
