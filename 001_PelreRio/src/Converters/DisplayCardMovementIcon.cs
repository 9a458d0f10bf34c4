/*
 * Turns a card movement text into an icon. The text is parsed as CardTransactionsType ignoring
 * case and mapped to an icon file; the generic card icon is used both for text that does not parse
 * and for types without a case.
 */
using System;
using System.Globalization;
using PelreRio.Enums;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Card movement type (the card API's text, a CardTransactionsType name such as "PURCHASE") to
    /// the icon of its row.
    /// </summary>
    public class DisplayCardMovementIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // "purchase" and "PURCHASE" map alike, while null or an unknown word such as "BUY"
            // makes TryParse fail and gets the card icon.
            var known = Enum.TryParse(value?.ToString(), true, out CardTransactionsType movementType);
            return Xamarin.Forms.ImageSource.FromFile(known ? IconFor(movementType) : "ic_tab_card");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static string IconFor(CardTransactionsType movementType)
        {
            switch (movementType)
            {
                case CardTransactionsType.PURCHASE:
                    return "ic_menu_shoping_bag";
                case CardTransactionsType.WITHDRAWAL:
                    return "atm_ic";
                // Refunds, reversals and voids all show the incoming-money icon that
                // DisplayActivityIcon uses for received transfers.
                case CardTransactionsType.REFUND:
                case CardTransactionsType.REVERSAL:
                case CardTransactionsType.VOID:
                    return "ic_tab_request";
                case CardTransactionsType.TRANSFER:
                    return "ic_tab_send";
                case CardTransactionsType.LOAD:
                    return "ic_tab_load";
                default:
                    return "ic_tab_card";
            }
        }
    }
}
