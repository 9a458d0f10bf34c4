/*
 * A single synchronous CloseApplication call, with no arguments and no result.
 */
namespace PelreRio.Interactions
{
    public interface ICloseApplication
    {
        void CloseApplication();
    }
}
