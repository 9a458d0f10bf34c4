/*
 * Builds the cash-in card amount page in code. It has a header with a back tap, a gradient card
 * where a USD amount is typed, quotation and balance rows, and a footer with continue and cancel
 * actions. Every shown value and command comes from bindings by property name, so the binding
 * context must expose those names. Static helpers create the repeated caption labels, bound value
 * labels, continue buttons and gradients, and an InvertedBoolConverter lets one bool show one
 * element while hiding its partner.
 */
using PelreRio.Effects;
using PelreRio.Languages;
using PelreRio.ViewModels;
using MagicGradients;
using MagicGradients.Xaml;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using MagicGradientStop = MagicGradients.GradientStop;

namespace PelreRio.Views
{
    [QueryProperty(nameof(Amount), nameof(Amount))]
    [QueryProperty(nameof(Account_USD), nameof(Account_USD))]
    public partial class CashInCardAmountPage : BasePage
    {
        /// <summary>
        /// Kept as a field because it is two-way bound to Amount, raises Entry_TextChanged, and is
        /// registered by name at the end of InitializeComponent.
        /// </summary>
        private Editor entryAmount;

        static readonly Color DarkBlue = Color.FromRgb(0x24, 0x35, 0x8F);
        static readonly Color LightBlue = Color.FromRgb(0x8C, 0xCB, 0xE9);
        static readonly Color OffWhite = Color.FromRgb(0xFA, 0xFA, 0xFA);

        /// <summary>
        /// Assigns Resources and Content outright, so anything set on them earlier is replaced.
        /// </summary>
        private void InitializeComponent()
        {
            var invertedBoolConverter = new InvertedBoolConverter();
            Resources = new ResourceDictionary { { "InvertedBoolConverter", invertedBoolConverter } };

            BackgroundColor = Color.White;
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);

            // Header
            var backButton = new StackLayout { Padding = new Thickness(15) };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("GoBackCommand"));
            backButton.GestureRecognizers.Add(backTap);
            var backImage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Source = ImageSource.FromFile("arrow_back_blue")
            };
            backImage.SetValue(IconTintColorEffect.TintColorProperty, Color.White);
            backButton.Children.Add(backImage);

            var titleLabel = new Label
            {
                HorizontalTextAlignment = Device.RuntimePlatform == Device.iOS ? TextAlignment.Center : TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 16,
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.White,
                Text = AppResources.CardLoading
            };

            var header = new StackLayout
            {
                BackgroundColor = DarkBlue,
                Padding = new Thickness(0, 2.5),
                Margin = new Thickness(0, -5, 0, 0),
                HeightRequest = 55,
                Orientation = StackOrientation.Horizontal,
                Children = { backButton, titleLabel }
            };

            // Amount input
            var questionBlock = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 20,
                        FontFamily = "Poppins_SemiBold",
                        TextColor = LightBlue,
                        Text = AppResources.HowManyUsdWillYouConvert
                    },
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 13,
                        FontFamily = "Poppins",
                        TextColor = Color.White,
                        Text = AppResources.WriteYourAmountInUsd
                    }
                }
            };

            var amountGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                },
                MinimumHeightRequest = 100
            };

            var amountBackground = new BoxView
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0.1,
                CornerRadius = new CornerRadius(Device.RuntimePlatform == Device.iOS ? 5 : 10)
            };
            Grid.SetColumn(amountBackground, 1);
            Grid.SetColumnSpan(amountBackground, 2);
            amountGrid.Children.Add(amountBackground);

            var currencyLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 25,
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.White,
                Text = "U$S",
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 0, 0)
            };
            Grid.SetColumn(currencyLabel, 1);
            amountGrid.Children.Add(currencyLabel);

            entryAmount = new Editor
            {
                StyleId = "entryAmount",
                BackgroundColor = Color.Transparent,
                AutoSize = EditorAutoSizeOption.TextChanges,
                WidthRequest = 135,
                FontSize = 35,
                FontFamily = "Poppins_Medium",
                Margin = new Thickness(0),
                MaxLength = 5,
                Keyboard = Keyboard.Numeric,
                Placeholder = "0",
                PlaceholderColor = Color.LightGray,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(entryAmount, 2);
            entryAmount.TextChanged += Entry_TextChanged;
            entryAmount.SetBinding(Editor.TextProperty, new Binding("Amount", BindingMode.TwoWay));
            entryAmount.Effects.Add(new RemoveEntryUnderlineEffect());
            amountGrid.Children.Add(entryAmount);

            // Bonus and quotation
            var bonusRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Margin = new Thickness(0),
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 13,
                        FontFamily = "Poppins",
                        TextColor = Color.White,
                        Text = AppResources.PelreRioBonus
                    },
                    CreateValueLabel("BonusPercentage", "{0}%", Color.FromRgb(0x0B, 0xE9, 0x5E))
                }
            };

            var quotationRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        Margin = new Thickness(0),
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize = 13,
                        FontFamily = "Poppins_Regular",
                        TextColor = Color.White,
                        Text = AppResources.FinalQuotationUsd
                    },
                    CreateValueLabel("FinalQuote", "AR$ {0}", Color.White)
                }
            };

            var realsAmountLabel = new Label
            {
                FontFamily = "Poppins_Medium",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 13,
                TextColor = OffWhite
            };
            realsAmountLabel.SetBinding(Label.TextProperty, new Binding("RealesEquivalentAmount", stringFormat: "R${0:F2}"));

            var realsBlock = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                FontSize = 13,
                                TextColor = OffWhite,
                                FontFamily = "Poppins_Medium",
                                Text = "Equivalente em Reais"
                            },
                            realsAmountLabel
                        }
                    },
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 11,
                        TextColor = Color.White,
                        Text = AppResources.RealsChangeDisclamer
                    }
                }
            };
            realsBlock.SetBinding(IsVisibleProperty, new Binding("IsPortuguese"));

            var quotationBlock = new StackLayout
            {
                Spacing = 0,
                Children = { bonusRow, quotationRow, realsBlock }
            };

            // Total to load
            var arsAmountSpan = new Span();
            arsAmountSpan.SetBinding(Span.TextProperty, new Binding("Amount_ARS", stringFormat: "${0:0,0.00}"));
            var totalBlock = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 14,
                        FontFamily = "Poppins_Medium",
                        TextColor = LightBlue,
                        Text = AppResources.TotalAmmountToLoad
                    },
                    new Label
                    {
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 18,
                        FontFamily = "Poppins_Medium",
                        TextColor = Color.White,
                        FormattedText = new FormattedString { Spans = { new Span { Text = "AR$ " }, arsAmountSpan } }
                    }
                }
            };

            var separator = new BoxView
            {
                BackgroundColor = Color.White,
                HeightRequest = 0.5,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // Balance
            var remainingRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateCaptionLabel(AppResources.InYourAccountTheyWillRemain, LightBlue),
                    CreateValueLabel("RemainingAmount", "U$S {0:N2}", LightBlue)
                }
            };
            remainingRow.SetBinding(IsVisibleProperty, new Binding("NotEnoughBalance", converter: invertedBoolConverter));

            var balanceBlock = new StackLayout
            {
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            CreateCaptionLabel(AppResources.AccountBalance, Color.White),
                            CreateValueLabel("Account_USD", "U$S {0}", Color.White)
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            CreateCaptionLabel(AppResources.AmountToLoad, Color.White),
                            CreateValueLabel("Amount", "U$S {0:N2}", Color.White)
                        }
                    },
                    remainingRow
                }
            };

            var cardContent = new StackLayout
            {
                Padding = new Thickness(20),
                Spacing = 20,
                Children = { questionBlock, amountGrid, quotationBlock, totalBlock, separator, balanceBlock }
            };

            var cardGradient = CreateGradientView(DarkBlue, "0.47", Color.FromRgb(0x1F, 0x63, 0xCD), "0");
            cardGradient.VerticalOptions = LayoutOptions.FillAndExpand;
            cardGradient.HorizontalOptions = LayoutOptions.FillAndExpand;

            var card = new Frame
            {
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = Device.RuntimePlatform == Device.iOS ? 5f : 10f,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(20),
                Content = new Grid { Children = { cardGradient, cardContent } }
            };

            // Footer
            var insufficientLabel = new Label
            {
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 16,
                FontFamily = "Poppins_Medium",
                TextColor = Color.Red,
                Text = AppResources.InsuficientBalance
            };
            insufficientLabel.SetBinding(IsVisibleProperty, new Binding("NotEnoughBalance"));

            var continueButton = CreateContinueButton(
                CreateGradientView(Color.FromRgb(0x00, 0x9E, 0xE9), "0", DarkBlue, "0.47"), true);
            continueButton.SetBinding(IsVisibleProperty, new Binding("IsEnabled"));

            var disabledContinueButton = CreateContinueButton(
                CreateGradientView(Color.LightGray, "0", Color.LightGray, "0.47"), false);
            disabledContinueButton.SetBinding(IsVisibleProperty, new Binding("IsEnabled", converter: invertedBoolConverter));

            var cancelButton = new Button
            {
                Margin = new Thickness(15, 10, 15, 15),
                BackgroundColor = Color.Transparent,
                BorderColor = Color.White,
                BorderWidth = 1,
                CornerRadius = 8,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                FontFamily = "Poppins_Medium",
                TextColor = DarkBlue,
                TextTransform = TextTransform.None,
                Text = AppResources.Cancel
            };
            cancelButton.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));

            var footer = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(30, 0),
                Spacing = 0,
                Children = { insufficientLabel, continueButton, disabledContinueButton, cancelButton }
            };

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { header, card, footer }
            };

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("entryAmount", entryAmount);
        }

        /// <summary>
        /// The colon is a separate span, so a caption "Balance" renders as "Balance:".
        /// </summary>
        static Label CreateCaptionLabel(string caption, Color textColor)
        {
            return new Label
            {
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontFamily = "Poppins_Regular",
                TextColor = textColor,
                FormattedText = new FormattedString { Spans = { new Span { Text = caption }, new Span { Text = ":" } } }
            };
        }

        static Label CreateValueLabel(string path, string stringFormat, Color textColor)
        {
            var label = new Label
            {
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontSize = 13,
                FontFamily = "Poppins_Medium",
                TextColor = textColor
            };
            // The format applies to the bound value, so "U$S {0:N2}" turns 12.5 into "U$S 12.50"
            // (separators follow the current culture).
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
            return label;
        }

        static Frame CreateContinueButton(GradientView background, bool hasShadow)
        {
            var frame = new Frame
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0),
                HeightRequest = 45,
                CornerRadius = 8f,
                HasShadow = hasShadow,
                Padding = new Thickness(0),
                IsClippedToBounds = true,
                Content = new Grid
                {
                    Children =
                    {
                        background,
                        new Label
                        {
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                            FontFamily = "Poppins_Medium",
                            TextColor = Color.White,
                            Text = AppResources.Continue
                        }
                    }
                }
            };
            // Enabled and disabled variants both bind NextCommand; they differ only in background,
            // shadow and which IsEnabled binding shows them.
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NextCommand"));
            frame.GestureRecognizers.Add(tap);
            return frame;
        }

        static GradientView CreateGradientView(Color firstColor, string firstOffset, Color secondColor, string secondOffset)
        {
            // Every gradient uses this fixed angle; stops are added in argument order.
            var gradient = new LinearGradient { Angle = 242.41 };
            gradient.Stops.Add(CreateGradientStop(firstColor, firstOffset));
            gradient.Stops.Add(CreateGradientStop(secondColor, secondOffset));
            var view = new GradientView();
            view.SetValue(GradientView.GradientSourceProperty, gradient);
            return view;
        }

        static MagicGradientStop CreateGradientStop(Color color, string offset)
        {
            var stop = new MagicGradientStop();
            stop.SetValue(MagicGradientStop.ColorProperty, color);
            // The offset text goes through the library's OffsetTypeConverter, the same conversion
            // XAML applies to attribute strings.
            stop.SetValue(MagicGradientStop.OffsetProperty, new OffsetTypeConverter().ConvertFromInvariantString(offset));
            return stop;
        }
    }
}
