// Stand-in for Xamarin.CommunityToolkit's Expander: a header always shown above a content shown only
// while IsExpanded. A tap on the header toggles IsExpanded (TwoWay by default), as on a phone.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// Direction, ContentTemplate, Command and the Tapped event are absent, and the content shows
    /// or hides at once, where the toolkit's Expander animates the change.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Expander : Layout<View>
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander),
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnHeaderChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander),
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnContentChanged((View)oldValue, (View)newValue));

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).OnIsExpandedChanged());

        private readonly TapGestureRecognizer _headerTap;

        public Expander()
        {
            _headerTap = new TapGestureRecognizer { Command = new Command(() => IsExpanded = !IsExpanded) };
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        private void OnHeaderChanged(View oldHeader, View newHeader)
        {
            if (oldHeader != null)
            {
                oldHeader.GestureRecognizers.Remove(_headerTap);
                Children.Remove(oldHeader);
            }
            if (newHeader != null)
            {
                newHeader.GestureRecognizers.Add(_headerTap);
                Children.Insert(0, newHeader);
            }
        }

        private void OnContentChanged(View oldContent, View newContent)
        {
            if (oldContent != null)
            {
                Children.Remove(oldContent);
            }
            if (newContent != null)
            {
                newContent.IsVisible = IsExpanded;
                Children.Add(newContent);
            }
        }

        private void OnIsExpandedChanged()
        {
            if (Content != null)
            {
                Content.IsVisible = IsExpanded;
            }
            InvalidateLayout();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var top = y;
            foreach (var child in new[] { Header, Content })
            {
                if (child == null || !child.IsVisible)
                {
                    continue;
                }
                var childHeight = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height;
                LayoutChildIntoBoundingRegion(child, new Rectangle(x, top, width, childHeight));
                top += childHeight;
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double width = 0, height = 0;
            foreach (var child in new[] { Header, Content })
            {
                if (child == null || !child.IsVisible)
                {
                    continue;
                }
                var request = child.Measure(widthConstraint, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                width = System.Math.Max(width, request.Width);
                height += request.Height;
            }
            width += Padding.HorizontalThickness;
            height += Padding.VerticalThickness;
            return new SizeRequest(new Size(width, height));
        }
    }
}
