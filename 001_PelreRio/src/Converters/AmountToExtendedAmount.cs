using System;
using System.Globalization;
using PelreRio.Enums;
using Xamarin.Forms;

namespace PelreRio.Converters
{
    /// <summary>
    /// Amount of an activity row as signed text, "+ USD 1,250.00" or "- USD 80.00". The parameter
    /// gives the movement type: a Label whose Text holds the MovementType name (the hidden label of
    /// the row), a MovementType, or its name.
    /// </summary>
    public class AmountToExtendedAmount : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            decimal amount;
            try
            {
                amount = System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return value.ToString();
            }

            var sign = IsOutgoing(GetMovementType(parameter), amount) ? "-" : "+";
            return $"{sign} USD {Math.Abs(amount).ToString("#,0.00", culture ?? CultureInfo.CurrentCulture)}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static MovementType? GetMovementType(object parameter)
        {
            switch (parameter)
            {
                case MovementType movementType:
                    return movementType;
                case Label label:
                    return Parse(label.Text);
                case string text:
                    return Parse(text);
                default:
                    return null;
            }
        }

        private static MovementType? Parse(string text)
            => Enum.TryParse(text, true, out MovementType movementType) ? movementType : (MovementType?)null;

        /// <summary>
        /// Money that leaves the wallet; an unknown type follows the amount's own sign.
        /// </summary>
        private static bool IsOutgoing(MovementType? movementType, decimal amount)
        {
            switch (movementType)
            {
                case MovementType.CashIn:
                case MovementType.Received:
                case MovementType.TransferReceived:
                    return false;
                case MovementType.CashOut:
                case MovementType.Send:
                case MovementType.Consumption:
                case MovementType.Charge:
                case MovementType.DollarDepot:
                case MovementType.Exchange:
                    return true;
                default:
                    return amount < 0;
            }
        }
    }
}
