/*
 * Builds the card-linking page in code: a header with a back button, a card preview that lays
 * bound digits, holder name and fourth-line code over a card image, and a form with card number
 * and fourth-line code entries, a help icon, a promotional-code frame and a gradient link button.
 * Text, errors, visibility and taps are bound by name to properties and commands on the binding
 * context, so the view model must expose those exact names. Sizes and margins come from IdiomValue
 * wrapping two PlatformValue calls, one value for each of four device and platform combinations.
 */
using System;
using PelreRio.Behaviors;
using PelreRio.Components;
using PelreRio.Converters;
using PelreRio.Languages;
using PelreRio.ViewModels.Card;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class InsertCardPage : BasePage
    {
        /// <summary>
        /// Spans all three rows and both columns of the card grid, so the digit, name and code
        /// labels draw on top of it.
        /// </summary>
        private Image card_image;

        private void InitializeComponent()
        {
            var isNotNullOrEmpty = new IsNotNullOrEmptyConverter();
            var labelResponsiveStyle = new Style(typeof(Label));
            labelResponsiveStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = IdiomValue(PlatformValue(14d, 16d), PlatformValue(16d, 19d))
            });

            Resources = new ResourceDictionary
            {
                { "displayMaskedDate", new DisplayMaskedDateConverter() },
                { "displayCardSeparatedDigits", new DisplaySeparatedCardDigitsConverter() },
                { "IsNotNullOrEmpty", isNotNullOrEmpty },
                { "LabelResponsiveStyle", labelResponsiveStyle }
            };

            BackgroundColor = Color.White;
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);

            // Header
            var backButton = new StackLayout { Padding = new Thickness(15) };
            backButton.GestureRecognizers.Add(CreateTapGesture("GoBackCommand"));
            backButton.Children.Add(new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Source = "arrow_back_blue"
            });

            var titleLabel = new Label
            {
                HorizontalTextAlignment = PlatformValue(TextAlignment.Start, TextAlignment.Center),
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.White,
                FontSize = 20,
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.Black,
                Text = AppResources.PelreRioCard
            };

            var header = new StackLayout
            {
                Padding = new Thickness(0),
                HeightRequest = 55,
                Orientation = StackOrientation.Horizontal
            };
            header.Children.Add(backButton);
            header.Children.Add(titleLabel);

            // Card preview
            card_image = new Image
            {
                WidthRequest = IdiomValue(345d, PlatformValue(390d, 400d)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "tarjeta_lp"
            };
            Grid.SetRowSpan(card_image, 3);
            Grid.SetColumnSpan(card_image, 2);

            var cardDigitsGrid = new Grid
            {
                Margin = PlatformValue(new Thickness(0, 38, 10, 0), new Thickness(0, 40, 10, 0)),
                WidthRequest = 75,
                RowDefinitions = Rows("25, 25, 25, 25, Auto, Auto"),
                ColumnDefinitions = Columns("*, Auto")
            };
            if (Device.RuntimePlatform == Device.iOS)
            {
                cardDigitsGrid.RowSpacing = 5;
            }

            cardDigitsGrid.Children.Add(CreateCardDigitsLabel("FirstNumbers", 0,
                IdiomValue(PlatformValue(new Thickness(5, 5, 0, 0), new Thickness(6, 4, 0, 0)),
                           PlatformValue(new Thickness(-2, -5, 0, 0), new Thickness(-10, -10, 0, 0))),
                labelResponsiveStyle));
            cardDigitsGrid.Children.Add(CreateCardDigitsLabel("SecondNumbers", 1,
                IdiomValue(PlatformValue(new Thickness(10, 2, 0, 0), new Thickness(10, 0, 0, 0)),
                           PlatformValue(new Thickness(-2, -8, 0, 0), new Thickness(-10, -10, 0, 0))),
                labelResponsiveStyle));
            cardDigitsGrid.Children.Add(CreateCardDigitsLabel("ThirdNumbers", 2,
                IdiomValue(PlatformValue(new Thickness(10, -3, 0, 0), new Thickness(10, 0, 0, 5)),
                           PlatformValue(new Thickness(-2, -8, 0, 0), new Thickness(-10, -10, 0, 5))),
                labelResponsiveStyle));
            cardDigitsGrid.Children.Add(CreateCardDigitsLabel("FourthNumbers", 3,
                IdiomValue(PlatformValue(new Thickness(10, -20, 0, 0), new Thickness(10, 0, 0, 10)),
                           PlatformValue(new Thickness(-2, -15, 0, 0), new Thickness(-10, 0, 0, 10))),
                labelResponsiveStyle));
            cardDigitsGrid.Children.Add(CreateCardDetailLabel("xx/xx", 4,
                IdiomValue(PlatformValue(new Thickness(15, -11, 0, 0), new Thickness(15, -6, 0, 0)),
                           PlatformValue(new Thickness(15, -9, 0, 0), new Thickness(15, -4, 0, 0)))));
            cardDigitsGrid.Children.Add(CreateCardDetailLabel("***", 5,
                IdiomValue(PlatformValue(new Thickness(25, -10, 0, 0), new Thickness(25, 0, 0, 0)),
                           PlatformValue(new Thickness(25, -5, 0, 0), new Thickness(25, 0, 0, 0)))));

            var cardDigitsContainer = new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(cardDigitsContainer, 0);
            Grid.SetColumn(cardDigitsContainer, 1);
            cardDigitsContainer.Children.Add(cardDigitsGrid);

            var userNameLabel = new Label
            {
                Margin = new Thickness(30, -50, 0, 10),
                FontFamily = "Saira_SemiBold",
                Style = labelResponsiveStyle,
                TextTransform = TextTransform.Uppercase,
                WidthRequest = 200,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            userNameLabel.SetBinding(Label.TextProperty, "UserName");
            Grid.SetRow(userNameLabel, 2);
            Grid.SetColumnSpan(userNameLabel, 1);

            var fourthLineCodeLabel = new Label
            {
                Margin = IdiomValue(PlatformValue(new Thickness(30, -5, 0, 10), new Thickness(30, -15, 0, 0)),
                                    PlatformValue(new Thickness(30, 0, 0, 10), new Thickness(30, 0, 0, 0))),
                FontFamily = "Saira_Regular",
                Style = labelResponsiveStyle,
                TextTransform = TextTransform.Uppercase,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            fourthLineCodeLabel.SetBinding(Label.TextProperty, "FourthLineCode");
            Grid.SetRow(fourthLineCodeLabel, 2);
            Grid.SetColumnSpan(fourthLineCodeLabel, 1);

            var cardGrid = new Grid
            {
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions = Rows("120, 80, 90"),
                ColumnDefinitions = Columns("auto, Auto")
            };
            cardGrid.Children.Add(card_image);
            cardGrid.Children.Add(cardDigitsContainer);
            cardGrid.Children.Add(userNameLabel);
            cardGrid.Children.Add(fourthLineCodeLabel);

            // Form
            var formGrid = new Grid
            {
                Margin = new Thickness(30, 20, 30, 30),
                RowDefinitions = Rows("Auto, Auto, Auto, Auto, Auto, *"),
                ColumnDefinitions = Columns("*, Auto"),
                RowSpacing = 16,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var cardNumberEntry = new CustomDarkEntryComponent
            {
                KeyboardType = Keyboard.Numeric,
                EntryReturnType = ReturnType.Next
            };
            cardNumberEntry.SetValue(CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.CardNumber);
            cardNumberEntry.SetValue(CustomDarkEntryComponent.MaxLenghtProperty, 19);
            cardNumberEntry.SetBinding(CustomDarkEntryComponent.EntryTextProperty, "CardNumber");
            cardNumberEntry.SetBinding(CustomDarkEntryComponent.ErrorTextProperty, "Errors[CardNumber]");
            cardNumberEntry.SetBinding(CustomDarkEntryComponent.HasErrorsProperty, new Binding("Errors[CardNumber]", converter: isNotNullOrEmpty));
            cardNumberEntry.Behaviors.Add(new MaskedBehavior { Mask = "XXXX XXXX XXXX XXXX" });
            PlaceInGrid(formGrid, cardNumberEntry, 0, 0, 2);

            var fourthLineCodeEntry = new CustomDarkEntryComponent
            {
                KeyboardType = Keyboard.Numeric,
                EntryReturnType = ReturnType.Next
            };
            fourthLineCodeEntry.SetValue(CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.FourthLineCode);
            fourthLineCodeEntry.SetBinding(CustomDarkEntryComponent.EntryTextProperty, "FourthLineCode");
            fourthLineCodeEntry.SetBinding(CustomDarkEntryComponent.ErrorTextProperty, "Errors[FourthLineCode]");
            fourthLineCodeEntry.SetBinding(CustomDarkEntryComponent.HasErrorsProperty, new Binding("Errors[FourthLineCode]", converter: isNotNullOrEmpty));
            fourthLineCodeEntry.SetValue(CustomDarkEntryComponent.MaxLenghtProperty, 10);
            PlaceInGrid(formGrid, fourthLineCodeEntry, 1, 0, 2);

            var serialNumberHelp = new StackLayout
            {
                Padding = new Thickness(10),
                Margin = new Thickness(0, 0, 0, 20)
            };
            serialNumberHelp.GestureRecognizers.Add(CreateTapGesture("OpenCardSerialNumberPopupCommand"));
            serialNumberHelp.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_onboarding_question"
            });
            PlaceInGrid(formGrid, serialNumberHelp, 1, 1);

            // Promotional code
            var promotionalCodeLabel = new Label
            {
                Text = AppResources.DoYouHaveAPromotionalCode,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = labelResponsiveStyle,
                TextColor = Color.Black
            };
            var promotionalCodeTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("HasPromotionalCode"),
                Value = "True"
            };
            promotionalCodeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("PromotianalCode") });
            promotionalCodeTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#45B56F") });
            promotionalCodeLabel.Triggers.Add(promotionalCodeTrigger);

            var promotionalCodeArrow = new Image
            {
                Source = "arrow_back_blue",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 20, 0),
                Rotation = 180
            };
            promotionalCodeArrow.SetValue(IconTintColorEffect.TintColorProperty, Color.FromHex("#0A5CD2"));

            var promotionalCodeContent = new StackLayout { Orientation = StackOrientation.Horizontal };
            promotionalCodeContent.Children.Add(new Image
            {
                Source = "discount_percent",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 0, 20, 0)
            });
            promotionalCodeContent.Children.Add(promotionalCodeLabel);
            promotionalCodeContent.Children.Add(promotionalCodeArrow);

            var promotionalCodeFrame = new Frame
            {
                CornerRadius = 7,
                BackgroundColor = Color.White,
                Content = promotionalCodeContent
            };
            promotionalCodeFrame.SetBinding(IsVisibleProperty, "IsDynamicLinkUser");
            promotionalCodeFrame.GestureRecognizers.Add(CreateTapGesture("OpenPromotionalCodePopUpCommand"));
            PlaceInGrid(formGrid, promotionalCodeFrame, 2, 0, 2);

            // Next button
            var buttonGradient = new MagicGradients.LinearGradient { Angle = 242.41 };
            buttonGradient.Stops.Add(CreateGradientStop("#009EE9", "0"));
            buttonGradient.Stops.Add(CreateGradientStop("#24358F", "0.47"));

            var nextButtonContent = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            nextButtonContent.Children.Add(new MagicGradients.GradientView { GradientSource = buttonGradient });
            nextButtonContent.Children.Add(new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontFamily = "Poppins_Medium",
                TextColor = Color.White,
                Text = AppResources.Link
            });

            var nextButton = new Frame
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 45,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                CornerRadius = 8,
                HasShadow = true,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Content = nextButtonContent
            };
            nextButton.GestureRecognizers.Add(CreateTapGesture("NextCommand"));
            PlaceInGrid(formGrid, nextButton, 5, 0, 2);

            var scrollContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            scrollContent.Children.Add(cardGrid);
            scrollContent.Children.Add(formGrid);

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = scrollContent
            };

            var root = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            root.Children.Add(header);
            root.Children.Add(scrollView);

            Content = root;
        }

        /// <summary>
        /// Only iOS gets the second value; any other platform gets the first.
        /// </summary>
        private static T PlatformValue<T>(T android, T iOS)
        {
            return Device.RuntimePlatform == Device.iOS ? iOS : android;
        }

        /// <summary>
        /// Only the Tablet idiom gets the second value. For example, IdiomValue(PlatformValue(14d,
        /// 16d), PlatformValue(16d, 19d)) gives 19 on an iOS tablet and 14 on an Android phone.
        /// </summary>
        private static T IdiomValue<T>(T phone, T tablet)
        {
            return Device.Idiom == TargetIdiom.Tablet ? tablet : phone;
        }

        /// <summary>
        /// Parses strings such as "120, 80, 90" the way a XAML RowDefinitions attribute is parsed.
        /// </summary>
        private static RowDefinitionCollection Rows(string definitions)
        {
            return (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }

        private static ColumnDefinitionCollection Columns(string definitions)
        {
            return (ColumnDefinitionCollection)new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString(definitions);
        }

        /// <summary>
        /// Binds Command by path, so the command is looked up on the binding context that the view
        /// inherits.
        /// </summary>
        private static TapGestureRecognizer CreateTapGesture(string commandPath)
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tapGesture;
        }

        private static void PlaceInGrid(Grid grid, View view, int row, int column, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
            grid.Children.Add(view);
        }

        /// <summary>
        /// Digit labels take their text from a binding and span both columns of the digits grid.
        /// </summary>
        private static Label CreateCardDigitsLabel(string path, int row, Thickness margin, Style style)
        {
            var label = new Label
            {
                Margin = margin,
                WidthRequest = 80,
                CharacterSpacing = 3,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = style,
                FontFamily = "Saira_SemiBold",
                LineBreakMode = LineBreakMode.WordWrap
            };
            label.SetBinding(Label.TextProperty, path);
            Grid.SetRow(label, row);
            Grid.SetColumnSpan(label, 2);
            return label;
        }

        /// <summary>
        /// Detail labels show fixed placeholder text in column 0.
        /// </summary>
        private static Label CreateCardDetailLabel(string text, int row, Thickness margin)
        {
            var label = new Label
            {
                Margin = margin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 9,
                FontFamily = "LucidaGrande",
                TextColor = Color.White,
                Text = text
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        private static MagicGradients.GradientStop CreateGradientStop(string color, string offset)
        {
            var stop = new MagicGradients.GradientStop { Color = Color.FromHex(color) };
            // Parses the offset string with the gradient library's XAML converter, so "0.47" is
            // read the same way as in markup.
            stop.SetValue(MagicGradients.GradientStop.OffsetProperty, new MagicGradients.Xaml.OffsetTypeConverter().ConvertFromInvariantString(offset));
            return stop;
        }
    }
}
