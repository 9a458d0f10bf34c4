/*
 * Chooses the icon file for a wallet activity row and wraps it in an ImageSource. The movement
 * type may arrive as the enum itself or as its name in any case.
 */
using System;
using System.Globalization;
using PelreRio.Enums;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Wallet movement type (MovementType) to the icon of its activity row.
    /// </summary>
    public class DisplayActivityIcon : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, or a name that does not parse, leaves the type null, and IconFor sends that to
            // the default logo.
            MovementType? movementType = value is MovementType type ? type
                : Enum.TryParse(value?.ToString(), true, out MovementType parsed) ? parsed : (MovementType?)null;
            return Xamarin.Forms.ImageSource.FromFile(IconFor(movementType));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static string IconFor(MovementType? movementType)
        {
            switch (movementType)
            {
                case MovementType.CashIn:
                // DollarDepot shares the load icon with CashIn, although AmountToExtendedAmount
                // signs it as outgoing.
                case MovementType.DollarDepot:
                    return "ic_tab_load";
                case MovementType.CashOut:
                    return "ic_tab_card";
                case MovementType.Send:
                    return "ic_tab_send";
                case MovementType.Received:
                case MovementType.TransferReceived:
                    return "ic_tab_request";
                case MovementType.Consumption:
                    return "ic_menu_shoping_bag";
                case MovementType.Charge:
                    return "ic_attach_money";
                case MovementType.Exchange:
                    return "ic_trending_up";
                // Any movement type without its own case here, and any unparsed input, shows the
                // app logo.
                default:
                    return "ic_lp_logo";
            }
        }
    }
}
