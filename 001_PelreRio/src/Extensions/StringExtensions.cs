using System.Linq;
using System.Text.RegularExpressions;

namespace PelreRio.Extensions
{
    public static class StringExtensions
    {
        public static bool IsValidEmail(this string email)
            => Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// At least eight characters with an upper case letter, a lower case letter and a digit.
        /// </summary>
        public static bool IsValidPassword(this string password)
            => password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit);

        /// <summary>
        /// Digits only, between eight and fifteen of them.
        /// </summary>
        public static bool IsValidPhoneNumber(this string phoneNumber)
            => Regex.IsMatch(phoneNumber, @"^\d{8,15}$");

        public static string RemoveWhitespace(this string text)
            => new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
    }
}
