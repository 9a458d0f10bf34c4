// Stand-in for MagicGradients' stop offset and its XAML converter: "0.47" or "47%" is a fraction of the
// gradient's length, "20px" a length in device-independent units.
using System;
using System.Globalization;
using MagicGradients.Xaml;
using Xamarin.Forms;

namespace MagicGradients
{
    public enum OffsetType
    {
        Proportional,
        Absolute,
    }

    [TypeConverter(typeof(OffsetTypeConverter))]
    public struct Offset
    {
        public Offset(double value, OffsetType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; }

        public OffsetType Type { get; }

        public override string ToString() =>
            Type == OffsetType.Absolute
                ? Value.ToString(CultureInfo.InvariantCulture) + "px"
                : Value.ToString(CultureInfo.InvariantCulture);
    }
}

namespace MagicGradients.Xaml
{
    public class OffsetTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var text = (value ?? string.Empty).Trim();
            var type = OffsetType.Proportional;
            var scale = 1d;
            if (text.EndsWith("%", StringComparison.Ordinal))
            {
                text = text.Substring(0, text.Length - 1);
                scale = 0.01;
            }
            else if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(0, text.Length - 2);
                type = OffsetType.Absolute;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
            {
                return new Offset(number * scale, type);
            }
            throw new InvalidOperationException($"Cannot convert \"{value}\" into {typeof(Offset)}.");
        }
    }
}
