/*
 * Builds the sign-up screen in code, binding each entry and its error text to the binding context.
 */
using PelreRio.Behaviors;
using PelreRio.Components;
using PelreRio.Languages;
using MagicGradients;
using Xamarin.Forms;
using CheckBox = Plugin.InputKit.Shared.Controls.CheckBox;
using GradientStop = MagicGradients.GradientStop;

namespace PelreRio.Views
{
    public partial class RegisterPage : BasePage
    {
        /// <summary>
        /// Continue stays disabled while Email is null or empty.
        /// </summary>
        private void InitializeComponent()
        {
            var isNotNullOrEmptyConverter = new global::Xamarin.CommunityToolkit.Converters.IsNotNullOrEmptyConverter ();
            var displayCapitalizedConverter = new global::PelreRio.Converters.DisplayWordsCapitalized ();
            var boolToGrayOrRedConverter = new global::PelreRio.Converters.BoolToGrayOrRedConverter ();
            Resources = new ResourceDictionary ();
            Resources.Add ("IsNotNullOrEmpty", isNotNullOrEmptyConverter);
            Resources.Add ("displayCapitalized", displayCapitalizedConverter);
            Resources.Add ("boolToGrayOrRed", boolToGrayOrRedConverter);

            var colorPrimary = (Color)Application.Current.Resources ["ColorPrimary"];

            Shell.SetForegroundColor (this, Color.White);
            Shell.SetBackgroundColor (this, colorPrimary);
            Shell.SetTabBarIsVisible (this, false);
            Shell.SetFlyoutBehavior (this, FlyoutBehavior.Disabled);
            Shell.SetNavBarIsVisible (this, false);
            BackgroundColor = Color.White;

            var rootLayout = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness (0),
                Padding = new Thickness (0),
                BackgroundColor = Color.White,
            };

            var headerLayout = new StackLayout {
                BackgroundColor = Color.White,
                Padding = new Thickness (0),
                HeightRequest = 55,
                Orientation = StackOrientation.Horizontal,
            };

            var backLayout = new StackLayout {
                Padding = new Thickness (15),
            };
            var tapGestureRecognizer0 = new TapGestureRecognizer ();
            tapGestureRecognizer0.SetBinding (TapGestureRecognizer.CommandProperty, new Binding {
                Path = "GoBackCommand",
            });
            backLayout.GestureRecognizers.Add (tapGestureRecognizer0);
            var image0 = new Image {
                HorizontalOptions = LayoutOptions.Start,
                Source = "arrow_back_blue",
            };
            backLayout.Children.Add (image0);
            headerLayout.Children.Add (backLayout);

            var label0 = new Label {
                HorizontalTextAlignment = Device.RuntimePlatform == Device.iOS ? TextAlignment.Center : TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness (5, 0, 0, 0),
                BackgroundColor = Color.White,
                FontSize = 25,
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.Black,
                Text = AppResources.CreateYourAccount,
            };
            headerLayout.Children.Add (label0);
            rootLayout.Children.Add (headerLayout);

            var scrollView = new ScrollView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Padding = new Thickness (30, 15, 30, 30),
            };

            var formLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
            };

            {
                var entry0 = new CustomDarkEntryComponent {
                    Margin = new Thickness (0, 15, 0, 0),
                };
                entry0.SetBinding (CustomDarkEntryComponent.EntryTextProperty, new Binding {
                    Path = "Email",
                });
                entry0.SetValue (CustomDarkEntryComponent.PlaceholderTextProperty, "Email");
                entry0.KeyboardType = Keyboard.Email;
                entry0.EntryReturnType = ReturnType.Next;
                entry0.SetBinding (CustomDarkEntryComponent.ErrorTextProperty, new Binding {
                    Path = "Errors[Email]",
                });
                entry0.SetBinding (CustomDarkEntryComponent.HasErrorsProperty, new Binding {
                    Path = "Errors[Email]",
                    Converter = isNotNullOrEmptyConverter,
                });
                formLayout.Children.Add (entry0);
            }
            {
                var entry1 = new CustomDarkEntryComponent {
                    Margin = new Thickness (0, 15, 0, 0),
                };
                entry1.SetBinding (CustomDarkEntryComponent.EntryTextProperty, new Binding {
                    Path = "Name",
                });
                entry1.SetValue (CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.Name);
                entry1.EntryReturnType = ReturnType.Next;
                entry1.SetBinding (CustomDarkEntryComponent.ErrorTextProperty, new Binding {
                    Path = "Errors[Name]",
                });
                entry1.SetBinding (CustomDarkEntryComponent.HasErrorsProperty, new Binding {
                    Path = "Errors[Name]",
                    Converter = isNotNullOrEmptyConverter,
                });
                entry1.KeyboardType = Keyboard.Create (KeyboardFlags.CapitalizeWord);
                formLayout.Children.Add (entry1);
            }
            {
                var entry2 = new CustomDarkEntryComponent {
                    Margin = new Thickness (0, 15, 0, 0),
                };
                entry2.SetBinding (CustomDarkEntryComponent.EntryTextProperty, new Binding {
                    Path = "LastName",
                });
                entry2.SetValue (CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.LastName);
                entry2.EntryReturnType = ReturnType.Next;
                entry2.SetBinding (CustomDarkEntryComponent.ErrorTextProperty, new Binding {
                    Path = "Errors[LastName]",
                });
                entry2.SetBinding (CustomDarkEntryComponent.HasErrorsProperty, new Binding {
                    Path = "Errors[LastName]",
                    Converter = isNotNullOrEmptyConverter,
                });
                entry2.KeyboardType = Keyboard.Create (KeyboardFlags.CapitalizeWord);
                formLayout.Children.Add (entry2);
            }
            {
                var entry3 = new CustomDarkEntryComponent {
                    Margin = new Thickness (0, 15, 0, 0),
                };
                entry3.SetBinding (CustomDarkEntryComponent.EntryTextProperty, new Binding {
                    Path = "Password",
                });
                entry3.SetValue (CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.YourPassword);
                entry3.SetValue (CustomDarkEntryComponent.UnderTextProperty, AppResources.ThePasswordMustHaveAtLeastEightCharactersACapitalLetterASmallLetterA_);
                entry3.SetValue (CustomDarkEntryComponent.IsPasswordProperty, true);
                entry3.KeyboardType = Keyboard.Default;
                entry3.EntryReturnType = ReturnType.Next;
                entry3.SetBinding (CustomDarkEntryComponent.ErrorTextProperty, new Binding {
                    Path = "Errors[Password]",
                });
                entry3.SetBinding (CustomDarkEntryComponent.HasErrorsProperty, new Binding {
                    Path = "Errors[Password]",
                    Converter = isNotNullOrEmptyConverter,
                });
                formLayout.Children.Add (entry3);
            }

            var phoneLayout = new StackLayout {
                Margin = new Thickness (0, 20, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 30,
            };

            var countryLayout = new StackLayout {
                WidthRequest = 90,
                Margin = new Thickness (0),
                Padding = new Thickness (0),
                Spacing = 10,
                Orientation = StackOrientation.Vertical,
            };
            var tapGestureRecognizer1 = new TapGestureRecognizer ();
            tapGestureRecognizer1.SetBinding (TapGestureRecognizer.CommandProperty, new Binding {
                Path = "SelectCountryCodeCommand",
            });
            countryLayout.GestureRecognizers.Add (tapGestureRecognizer1);

            var label1 = new Label {
                Margin = Device.RuntimePlatform == Device.Android ? new Thickness (0, 0, 0, -5)
                    : Device.RuntimePlatform == Device.iOS ? new Thickness (0, 0, 0, -10) : new Thickness (0),
                FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.FromHex ("#858C94"),
                Text = AppResources.Country,
            };
            countryLayout.Children.Add (label1);

            var codeLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness (5, 0),
                Margin = new Thickness (0),
            };

            countryCode = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                FontFamily = "Poppins_Regular",
                TextColor = Color.Black,
            };
            countryCode.SetBinding (Label.TextProperty, new Binding {
                Path = "SelectedCode",
            });
            codeLayout.Children.Add (countryCode);

            var image1 = new Image {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Source = "dropdown_arrow_down",
            };
            codeLayout.Children.Add (image1);
            countryLayout.Children.Add (codeLayout);

            var boxView1 = new BoxView {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 2,
                Margin = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS ? new Thickness (0, -8, 0, 0) : new Thickness (0),
            };
            boxView1.SetBinding (BoxView.ColorProperty, new Binding {
                Path = "ShowCodeError",
                Converter = boolToGrayOrRedConverter,
            });
            countryLayout.Children.Add (boxView1);

            var label2 = new Label {
                Margin = new Thickness (5, 0),
                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof (Label)),
                FontFamily = "Poppins",
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Red,
                Text = AppResources.CountryCodeRequired,
            };
            label2.SetBinding (Label.IsVisibleProperty, new Binding {
                Path = "ShowCodeError",
            });
            countryLayout.Children.Add (label2);
            phoneLayout.Children.Add (countryLayout);

            {
                var entry4 = new CustomDarkEntryComponent {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness (0, 0, 0, 0),
                };
                entry4.SetBinding (CustomDarkEntryComponent.EntryTextProperty, new Binding {
                    Path = "PhoneNumber",
                });
                entry4.SetValue (CustomDarkEntryComponent.PlaceholderTextProperty, AppResources.PhoneNumber);
                entry4.KeyboardType = Keyboard.Numeric;
                entry4.SetValue (CustomDarkEntryComponent.MaxLenghtProperty, 15);
                entry4.EntryReturnType = ReturnType.Next;
                entry4.SetBinding (CustomDarkEntryComponent.ErrorTextProperty, new Binding {
                    Path = "Errors[PhoneNumber]",
                });
                entry4.SetBinding (CustomDarkEntryComponent.HasErrorsProperty, new Binding {
                    Path = "Errors[PhoneNumber]",
                    Converter = isNotNullOrEmptyConverter,
                });
                var behavior1 = new MaskedBehavior {
                    Mask = "XXXX  XXX  XXXX",
                };
                entry4.Behaviors.Add (behavior1);
                phoneLayout.Children.Add (entry4);
            }
            formLayout.Children.Add (phoneLayout);

            var termsLayout = new StackLayout {
                Margin = new Thickness (0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
            };

            var checkBox1 = new CheckBox {
                StyleId = "termsAndConditions",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                BoxBackgroundColor = Color.White,
                BorderColor = colorPrimary,
                IconColor = Color.White,
                Type = CheckBox.CheckType.Check,
            };
            checkBox1.SetBinding (CheckBox.IsCheckedProperty, new Binding {
                Mode = BindingMode.TwoWay,
                Path = "TermsAndConditions",
            });
            var trigger0 = new Trigger (typeof (CheckBox));
            trigger0.Property = CheckBox.IsCheckedProperty;
            trigger0.Value = "True";
            trigger0.Setters.Add (new Setter {
                Property = CheckBox.BoxBackgroundColorProperty,
                Value = colorPrimary,
            });
            checkBox1.Triggers.Add (trigger0);
            var trigger1 = new Trigger (typeof (CheckBox));
            trigger1.Property = CheckBox.IsCheckedProperty;
            trigger1.Value = "False";
            trigger1.Setters.Add (new Setter {
                Property = CheckBox.BoxBackgroundColorProperty,
                Value = Color.White,
            });
            checkBox1.Triggers.Add (trigger1);
            termsLayout.Children.Add (checkBox1);

            var span0 = new Span {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = Color.Black,
                Text = AppResources.IHaveReadAndAcepted,
            };
            var span1 = new Span {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = Color.Blue,
                TextDecorations = TextDecorations.Underline,
                Text = AppResources.TermsAndConditions,
            };
            var tapGestureRecognizer2 = new TapGestureRecognizer ();
            tapGestureRecognizer2.SetBinding (TapGestureRecognizer.CommandProperty, new Binding {
                Path = "OpenTermsAndConditionsCommand",
            });
            span1.GestureRecognizers.Add (tapGestureRecognizer2);
            var span2 = new Span {
                Text = " ",
            };
            var span3 = new Span {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = Color.Black,
                Text = AppResources.ProposedByTheApp,
            };
            var formattedString1 = new FormattedString ();
            formattedString1.Spans.Add (span0);
            formattedString1.Spans.Add (span1);
            formattedString1.Spans.Add (span2);
            formattedString1.Spans.Add (span3);
            var label3 = new Label {
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                FormattedText = formattedString1,
            };
            termsLayout.Children.Add (label3);
            formLayout.Children.Add (termsLayout);

            var frame1 = new Frame {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness (0, 30, 0, 0),
                HeightRequest = 45,
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                CornerRadius = 8,
                HasShadow = true,
                Padding = 0,
                IsClippedToBounds = true,
            };
            var tapGestureRecognizer3 = new TapGestureRecognizer ();
            tapGestureRecognizer3.SetBinding (TapGestureRecognizer.CommandProperty, new Binding {
                Path = "ValidateEmailCommand",
            });
            frame1.GestureRecognizers.Add (tapGestureRecognizer3);
            var dataTrigger1 = new DataTrigger (typeof (Frame));
            dataTrigger1.Binding = new Binding {
                Path = "Email",
                TargetNullValue = "",
            };
            dataTrigger1.Value = "";
            dataTrigger1.Setters.Add (new Setter {
                Property = VisualElement.IsEnabledProperty,
                Value = false,
            });
            frame1.Triggers.Add (dataTrigger1);

            var linearGradient1 = new LinearGradient {
                Angle = 242.41,
            };
            var gradientStop1 = new GradientStop {
                Color = new Color (0.14117647707462311, 0.2078431397676468, 0.5607843399047852, 1),
            };
            gradientStop1.SetValue (GradientStop.OffsetProperty, new MagicGradients.Xaml.OffsetTypeConverter ().ConvertFromInvariantString ("0.47"));
            linearGradient1.Stops.Add (gradientStop1);
            var gradientStop2 = new GradientStop {
                Color = new Color (0, 0.6196078658103943, 0.9137254953384399, 1),
            };
            gradientStop2.SetValue (GradientStop.OffsetProperty, new MagicGradients.Xaml.OffsetTypeConverter ().ConvertFromInvariantString ("0"));
            linearGradient1.Stops.Add (gradientStop2);
            var gradientView1 = new GradientView {
                GradientSource = linearGradient1,
            };
            var grid1 = new Grid ();
            grid1.Children.Add (gradientView1);
            var label5 = new Label {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
                FontFamily = "Poppins_Medium",
                TextColor = Color.White,
                Text = AppResources.Continue,
            };
            grid1.Children.Add (label5);
            frame1.Content = grid1;
            formLayout.Children.Add (frame1);

            scrollView.Content = formLayout;
            rootLayout.Children.Add (scrollView);
            Content = rootLayout;
        }
    }
}
