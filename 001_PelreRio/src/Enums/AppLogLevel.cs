/*
 * Log levels ascend from Verbose at 0 to Fatal at 5, with None last at 6.
 */
namespace PelreRio.Enums
{
    public enum AppLogLevel
    {
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        None
    }
}
