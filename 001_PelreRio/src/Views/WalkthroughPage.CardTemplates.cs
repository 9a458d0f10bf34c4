/*
 * Builds the walkthrough card template in code rather than XAML, producing one view tree whose
 * labels, images and visibility are bound to properties of whatever BindingContext each card
 * receives. CreateCardView stacks a header, a two-row item list and a scrollable category grid;
 * CreateBoundLabel and CreateItemRow build bound, style-keyed rows, and AddCategory fills grid
 * cells with fixed icons and localized texts. The item list and category grid are switched by the
 * same IsLastCard property, so a card shows one or the other.
 */
using PelreRio.Languages;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughPage : BasePage
    {
        /// <summary>
        /// Shared by every item row: the pale frame behind each icon and the tint applied to the
        /// icon itself.
        /// </summary>
        private static readonly Color ItemFrameColor = Color.FromRgb(229, 235, 253);
        private static readonly Color ItemIconColor = Color.FromRgb(0, 62, 244);

        /// <summary>
        /// Returns a fresh tree on each call, so cards never share view instances; data arrives
        /// only through bindings.
        /// </summary>
        private static object CreateCardView()
        {
            var header = new StackLayout();
            header.Children.Add(CreateBoundLabel("Title", "IntroTitle"));
            header.Children.Add(CreateBoundLabel("SubTitle", "IntroSubTitle"));

            var items = new StackLayout { Spacing = 40 };
            // When the bound IsLastCard equals the trigger value, the item list is hidden, leaving
            // the category grid (bound positively below) as the visible content.
            var lastCardTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("IsLastCard"),
                Value = "true"
            };
            lastCardTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            items.Triggers.Add(lastCardTrigger);
            // Each row takes four binding paths, so the card's data object must expose First* and
            // Second* icon, subtitle, title and description properties.
            items.Children.Add(CreateItemRow("FirstItemIcon", "FirstItemSubTitle", "FirstItemTitle", "FirstItemDescription"));
            items.Children.Add(CreateItemRow("SecondItemIcon", "SecondItemSubTitle", "SecondItemTitle", "SecondItemDescription"));

            // Rows come in pairs (icon row, label row) separated by 20-unit spacers at rows 2 and
            // 5; columns 0 and 2 share width equally around a 20-unit gap in column 1.
            var categories = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(20) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // Each call takes the top row of a pair: 0, 3 and 6 give label rows 1, 4 and 7,
            // leaving the spacer rows empty.
            AddCategory(categories, 0, 0, "into_shopping_bag", AppResources.Shopping);
            AddCategory(categories, 3, 0, "bell", AppResources.LabelGastronomy);
            AddCategory(categories, 0, 2, "motorbike", AppResources.Shipping);
            AddCategory(categories, 3, 2, "plane", AppResources.LabelTravels);
            AddCategory(categories, 6, 0, "car", AppResources.Transport);
            AddCategory(categories, 6, 2, "tkets", AppResources.LabelEntreteinment);

            var categoriesScroll = new ScrollView { Content = categories };
            // Bound straight to IsLastCard, the opposite condition of the trigger on the item
            // list.
            categoriesScroll.SetBinding(VisualElement.IsVisibleProperty, "IsLastCard");

            var content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 40
            };
            content.Children.Add(header);
            content.Children.Add(items);
            content.Children.Add(categoriesScroll);

            return new ContentView { Content = content };
        }

        /// <summary>
        /// The style is a dynamic resource, so it is looked up by key at runtime and follows later
        /// changes to that resource.
        /// </summary>
        private static Label CreateBoundLabel(string textPath, string styleKey)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            label.SetDynamicResource(VisualElement.StyleProperty, styleKey);
            return label;
        }

        /// <summary>
        /// Lays an icon in a rounded frame beside a three-line text column: highlighted subtitle,
        /// enlarged title, description.
        /// </summary>
        private static View CreateItemRow(string iconPath, string subTitlePath, string titlePath, string descriptionPath)
        {
            var icon = new Image
            {
                WidthRequest = 25,
                HeightRequest = 25
            };
            icon.SetBinding(Image.SourceProperty, iconPath);
            icon.SetValue(IconTintColorEffect.TintColorProperty, ItemIconColor);

            var iconFrame = new Frame
            {
                BackgroundColor = ItemFrameColor,
                Opacity = 0.9,
                CornerRadius = 15,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(10),
                Margin = new Thickness(0, 20),
                IsClippedToBounds = true,
                HasShadow = false,
                Content = icon
            };

            // The local FontSize of 20 takes precedence over any font size set by the
            // IntroSubTitle style.
            var title = CreateBoundLabel(titlePath, "IntroSubTitle");
            title.FontSize = 20;

            var texts = new StackLayout { Spacing = 0 };
            texts.Children.Add(CreateBoundLabel(subTitlePath, "IntroHighlight"));
            texts.Children.Add(title);
            texts.Children.Add(CreateBoundLabel(descriptionPath, "IntroDescription"));

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 30
            };
            row.Children.Add(iconFrame);
            row.Children.Add(texts);
            return row;
        }

        /// <summary>
        /// Fills a two-row cell: icon in the given row, label in row + 1, and a translucent rounded
        /// panel spanning both.
        /// </summary>
        private static void AddCategory(Grid grid, int row, int column, string iconSource, string text)
        {
            var icon = new Image
            {
                Source = iconSource,
                WidthRequest = 40,
                HeightRequest = 40,
                Margin = new Thickness(40, 20, 40, 10)
            };
            // Category icons are tinted white, unlike the item icons, which use ItemIconColor.
            icon.SetValue(IconTintColorEffect.TintColorProperty, Color.White);
            Grid.SetRow(icon, row);
            Grid.SetColumn(icon, column);
            grid.Children.Add(icon);

            var label = new Label
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20, 0, 20, 10)
            };
            // The style is applied as a dynamic resource after the local FontSize has been set,
            // and that local value still overrides the style's font size.
            label.SetDynamicResource(VisualElement.StyleProperty, "IntroHighlight");
            Grid.SetRow(label, row + 1);
            Grid.SetColumn(label, column);
            grid.Children.Add(label);

            // Added after the icon and label, so it draws above them; at 0.1 opacity they still
            // show through it.
            var background = new BoxView
            {
                BackgroundColor = Color.White,
                Opacity = 0.1,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 10
            };
            // Spanning 2 rows starting at row covers both the icon and its label, e.g. rows 3 and
            // 4 for the call with row 3.
            Grid.SetRowSpan(background, 2);
            Grid.SetRow(background, row);
            Grid.SetColumn(background, column);
            grid.Children.Add(background);
        }
    }
}
