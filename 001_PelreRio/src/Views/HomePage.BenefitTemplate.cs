/*
 * Builds the item template for the outstanding-benefits view on the home page. Each item is a
 * tappable card laid out in a three-column grid: a background image across all columns, a
 * thumbnail on the left, the name and description in the middle and a picture on the right. A tap
 * runs the page view model's coupon-details command with the tapped item as its parameter.
 */
using System;
using FFImageLoading.Forms;
using PelreRio.Components;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Services;
using PelreRio.ViewModels;
using PanCardView.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : BasePage
    {
        /// <summary>
        /// The factory lambda runs once for each item the view realizes, so every card gets its own
        /// controls, and the bindings resolve against that item's binding context.
        /// </summary>
        private DataTemplate CreateOutstandingBenefitTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout();
                // Only Android and iOS get explicit padding. Other platforms keep the StackLayout
                // default.
                if (Device.RuntimePlatform == Device.Android)
                    container.Padding = 2;
                else if (Device.RuntimePlatform == Device.iOS)
                    container.Padding = 5;

                var tap = new TapGestureRecognizer();
                // The item's own binding context is the benefit, not the page view model. The
                // command path is therefore resolved through OutStandingBenefitsView's
                // BindingContext, and the "." binding passes the whole item as the command
                // parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SeeCouponDetailsCommand", source: OutStandingBenefitsView));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                container.GestureRecognizers.Add(tap);

                var frame = new Frame
                {
                    BackgroundColor = Color.White,
                    IsClippedToBounds = true,
                    Padding = new Thickness(5, 0, 0, 0),
                    HasShadow = true
                };
                if (Device.RuntimePlatform == Device.Android)
                    frame.CornerRadius = 10;
                else if (Device.RuntimePlatform == Device.iOS)
                    frame.CornerRadius = 7;

                // The star widths split the width 1:3:3. For example, 350 units gives columns of
                // 50, 150 and 150.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                    }
                };

                // The background is added first so it sits beneath the other children, and it
                // spans all three columns.
                var background = new Image { Aspect = Aspect.AspectFill };
                background.SetBinding(Image.SourceProperty, "BackgroundImage");
                Grid.SetColumn(background, 0);
                Grid.SetColumnSpan(background, 3);
                grid.Children.Add(background);

                // The thumbnail's 5x5 size request is only a minimum. Column 0 and AspectFit
                // decide its final size, and the placeholder shows while the bound image loads.
                var thumbnail = new CachedImage
                {
                    HeightRequest = 5,
                    WidthRequest = 5,
                    Aspect = Aspect.AspectFit,
                    LoadingPlaceholder = "image_placeholder.png",
                    LoadingDelay = 0
                };
                Grid.SetColumn(thumbnail, 0);
                thumbnail.SetBinding(CachedImage.SourceProperty, "thumbnailPicture");
                grid.Children.Add(thumbnail);

                var picture = new Image
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFill
                };
                Grid.SetColumn(picture, 2);
                picture.SetBinding(Image.SourceProperty, "horizontalPicture");
                // When the bound id matches "0", the right-hand picture switches from filling the
                // cell to fitting inside it, with a 40-unit margin on every side.
                var noIdTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("id"),
                    Value = "0"
                };
                noIdTrigger.Setters.Add(new Setter { Property = Image.AspectProperty, Value = Aspect.AspectFit });
                noIdTrigger.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(40) });
                picture.Triggers.Add(noIdTrigger);
                grid.Children.Add(picture);

                var textLayout = new StackLayout { Padding = 5 };
                Grid.SetColumn(textLayout, 1);

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.FromHex("#24358F")
                };
                // A dynamic resource keeps the label's style linked to "FlyerLabel", so it picks
                // up later changes to that resource.
                label.SetDynamicResource(VisualElement.StyleProperty, "FlyerLabel");

                var nameSpan = new Span();
                nameSpan.SetBinding(Span.TextProperty, "name");
                var descriptionSpan = new Span
                {
                    FontFamily = "Poppins-Medium",
                    FontSize = 11
                };
                descriptionSpan.SetBinding(Span.TextProperty, "description");

                var formatted = new FormattedString();
                formatted.Spans.Add(nameSpan);
                // The literal newline span puts the name and the description on separate lines
                // within one label.
                formatted.Spans.Add(new Span { Text = "\n" });
                formatted.Spans.Add(descriptionSpan);
                label.FormattedText = formatted;

                textLayout.Children.Add(label);
                grid.Children.Add(textLayout);

                frame.Content = grid;
                container.Children.Add(frame);
                // The outer StackLayout is the item's root and is the element that carries the tap
                // recognizer.
                return container;
            });
        }
    }
}
