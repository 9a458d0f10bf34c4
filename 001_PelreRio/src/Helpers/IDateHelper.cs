/*
 * Takes a date string and returns it reformatted as another string.
 */
namespace PelreRio.Helpers
{
    public interface IDateHelper
    {
        string DatePickerToMacroclickFormatDate(string datetime);
    }
}
