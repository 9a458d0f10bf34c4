/*
 * Builds the page in code, binding carousel and button to context.
 */
using PelreRio.Languages;
using PanCardView.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PelreRio.Views
{
    public partial class WalkthroughPage : BasePage
    {
        private void InitializeComponent()
        {
            var activeIndicator = new Style(typeof(Frame));
            activeIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });

            var inactiveIndicator = new Style(typeof(Frame));
            inactiveIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
            inactiveIndicator.Setters.Add(new Setter { Property = Frame.OutlineColorProperty, Value = Color.LightGray });

            var introTitle = new Style(typeof(Label));
            introTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            introTitle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Poppins-SemiBold" });
            introTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 30d });
            introTitle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });

            var introSubTitle = new Style(typeof(Label));
            introSubTitle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#A5D9FF") });
            introSubTitle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Poppins-SemiBold" });
            introSubTitle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            introSubTitle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });

            var introHighlight = new Style(typeof(Label));
            introHighlight.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#FFC300") });
            introHighlight.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Poppins-Medium" });
            introHighlight.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            introHighlight.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });

            var introDescription = new Style(typeof(Label));
            introDescription.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            introDescription.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Poppins-Medium" });
            introDescription.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 16d });
            introDescription.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });

            Resources = new ResourceDictionary
            {
                { "ActiveIndicator", activeIndicator },
                { "InactiveIndicator", inactiveIndicator },
                { "IntroTitle", introTitle },
                { "IntroSubTitle", introSubTitle },
                { "IntroHighlight", introHighlight },
                { "IntroDescription", introDescription },
            };

            Shell.SetNavBarIsVisible(this, false);
            ControlTemplate = (ControlTemplate)Application.Current.Resources["GradientBackgroundTemplate"];

            var rootLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
            };

            var carousel = new PanCardView.CarouselView
            {
                Padding = new Thickness(30),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVerticalSwipeEnabled = false,
                IsAutoInteractionRunning = false,
                IsCyclical = false,
                Margin = new Thickness(0, 20, 0, 0),
            };
            carousel.SetBinding(PanCardView.CardsView.ItemsSourceProperty, "Items");
            carousel.SetBinding(PanCardView.CardsView.SelectedIndexProperty, "Position");

            carousel.ItemTemplate = new DataTemplate(CreateCardView);

            var indicators = new IndicatorsControl
            {
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 30, 0, 0)
                    : Device.RuntimePlatform == Device.Android
                        ? new Thickness(0, 45, 0, 0)
                        : default(Thickness),
                SelectedIndicatorStyle = activeIndicator,
                UnselectedIndicatorStyle = inactiveIndicator,
            };
            carousel.Children.Add(indicators);
            rootLayout.Children.Add(carousel);

            var continueLayout = new StackLayout
            {
                HeightRequest = 75,
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 0, 0, 30)
                    : default(Thickness),
            };
            continueLayout.SetBinding(IsVisibleProperty, "IsContinueVisible");

            var continueButton = new Button
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["SencodaryButtonStyle"],
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                FontFamily = "Poppins_Medium",
                TextColor = Color.FromHex("#24358F"),
                Text = AppResources.Continue,
                TextTransform = TextTransform.None,
            };
            continueButton.SetBinding(Button.CommandProperty, "ContinueCommand");
            continueLayout.Children.Add(continueButton);
            rootLayout.Children.Add(continueLayout);

            Content = rootLayout;
        }
    }
}
