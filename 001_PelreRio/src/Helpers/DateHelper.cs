using System;
using System.Globalization;

namespace PelreRio.Helpers
{
    public class DateHelper : IDateHelper
    {
        /// <summary>
        /// The date picker's text as the payment provider's year-month-day.
        /// </summary>
        public string DatePickerToMacroclickFormatDate(string datetime)
        {
            return DateTime.Parse(datetime, CultureInfo.CurrentCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
