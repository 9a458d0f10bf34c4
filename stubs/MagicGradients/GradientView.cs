// Stand-in for MagicGradients' GradientView and linear gradient: a view that holds its gradient (angle
// and colour stops) as bindable properties; nothing paints it.
using System.Collections.ObjectModel;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://magic.com/schemas/gradients", "MagicGradients")]

namespace MagicGradients
{
    /// <summary>
    /// What a GradientView paints.
    /// </summary>
    public interface IGradientSource
    {
    }

    [ContentProperty(nameof(GradientSource))]
    public class GradientView : View
    {
        public static readonly BindableProperty GradientSourceProperty =
            BindableProperty.Create(nameof(GradientSource), typeof(IGradientSource), typeof(GradientView));

        public IGradientSource GradientSource
        {
            get => (IGradientSource)GetValue(GradientSourceProperty);
            set => SetValue(GradientSourceProperty, value);
        }
    }

    [ContentProperty(nameof(Stops))]
    public class LinearGradient : BindableObject, IGradientSource
    {
        public static readonly BindableProperty AngleProperty =
            BindableProperty.Create(nameof(Angle), typeof(double), typeof(LinearGradient), 0d);

        /// <summary>
        /// Degrees.
        /// </summary>
        public double Angle
        {
            get => (double)GetValue(AngleProperty);
            set => SetValue(AngleProperty, value);
        }

        public ObservableCollection<GradientStop> Stops { get; } = new ObservableCollection<GradientStop>();
    }

    public class GradientStop : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(Offset), typeof(GradientStop), default(Offset));

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Offset Offset
        {
            get => (Offset)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }
}
