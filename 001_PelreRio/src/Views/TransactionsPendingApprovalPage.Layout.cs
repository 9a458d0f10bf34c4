/*
 * Builds the pending-approval page in code: a blue header with a back tap target and a title, two
 * tab labels with underline indicators, and two pull-to-refresh lists that share one grid cell.
 * Every interactive or changing part binds by path string against the page's binding context, so
 * the command and flag names here must match properties there. The two selection flags drive the
 * tab styling, the indicator opacity and which list is visible. Resources are filled first because
 * the indicator builder reads the opacity converter from them.
 */
using PelreRio.Enums;
using PelreRio.Services;
using Refit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using PelreRio.Languages;
using PelreRio.ViewModels.Transactions;
using PelreRio.Helpers;
using PelreRio.Converters;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.UI.Views;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionsPendingApprovalPage : BasePage
    {
        /// <summary>
        /// Steps run in order: the resource dictionary is replaced and filled before
        /// CreateTabIndicator is called, otherwise its lookup of BoolToOpacity would fail.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("BoolToOpacity", new BoolToOpacity());
            Resources.Add("InvertedBool", new InvertedBoolConverter());

            BackgroundColor = Color.White;
            Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
            Shell.SetTabBarIsVisible(this, false);
            Shell.SetNavBarIsVisible(this, false);

            var root = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };

            var header = new StackLayout
            {
                BackgroundColor = Color.FromHex("#24358F"),
                Padding = new Thickness(0, 2.5),
                Margin = new Thickness(0, -5, 0, 0),
                HeightRequest = 55,
                Orientation = StackOrientation.Horizontal
            };

            var backButton = new StackLayout
            {
                Padding = new Thickness(15)
            };
            backButton.GestureRecognizers.Add(CreateTapGesture("GoBackCommand"));

            var backImage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Source = "arrow_back_blue"
            };
            IconTintColorEffect.SetTintColor(backImage, Color.White);
            backButton.Children.Add(backImage);
            header.Children.Add(backButton);

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = Device.RuntimePlatform == Device.iOS ? TextAlignment.Center : TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 16,
                FontFamily = "Poppins_SemiBold",
                TextColor = Color.White,
                Text = AppResources.PendingApproval
            };
            header.Children.Add(titleLabel);
            root.Children.Add(header);

            var grid = new Grid
            {
                Padding = new Thickness(15, 30, 15, 0)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            for (int i = 0; i < 4; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }

            grid.Children.Add(CreateTabLabel(AppResources.ToRecive, 0, "SelectReceivedActivititesCommand", "ReceivedActivititesSelected"));
            grid.Children.Add(CreateTabLabel(AppResources.ToSend, 2, "SelectSentActivititesCommand", "SentActivititesSelected"));
            grid.Children.Add(CreateTabIndicator(0, "SelectReceivedActivititesCommand", "ReceivedActivititesSelected"));
            grid.Children.Add(CreateTabIndicator(2, "SelectSentActivititesCommand", "SentActivititesSelected"));
            grid.Children.Add(CreateActivityList("ReceivedActivititesSelected", "PendingMoneyReceipts", AppResources.NoPendingReceipts, new DataTemplate(LoadPendingReceiptTemplate)));
            grid.Children.Add(CreateActivityList("SentActivititesSelected", "PendingMoneyTransfer", AppResources.NoPendingSubmissionAprocal, new DataTemplate(LoadPendingTransferTemplate)));

            root.Children.Add(grid);
            Content = root;
        }

        /// <summary>
        /// Factory for a DataTemplate, which calls it for each item, so every row gets its own view
        /// instance.
        /// </summary>
        private static object LoadPendingReceiptTemplate() => new PendingReceiptTemplate();

        private static object LoadPendingTransferTemplate() => new PendingTransferTemplate();

        private static TapGestureRecognizer CreateTapGesture(string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The path resolves against the inherited binding context, so the tap fires whatever
            // command that object exposes under this name.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            return tap;
        }

        private static Label CreateTabLabel(string text, int column, string commandPath, string selectedPath)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                FontSize = 16,
                FontFamily = "Poppins_Medium",
                Text = text
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            // Four star columns with a span of 2 means each tab label takes exactly half the
            // width, at column 0 or column 2.
            Grid.SetColumnSpan(label, 2);
            label.GestureRecognizers.Add(CreateTapGesture(commandPath));

            // The selected trigger makes the text bold and blue. The unselected trigger only sets
            // black, because bold is undone when the selected trigger deactivates.
            var selectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(selectedPath),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#0A5CD2") });
            label.Triggers.Add(selectedTrigger);

            var unselectedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(selectedPath),
                Value = "False"
            };
            unselectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            label.Triggers.Add(unselectedTrigger);

            return label;
        }

        /// <summary>
        /// This is an instance method, unlike its siblings, because it reads the page's Resources
        /// for the opacity converter.
        /// </summary>
        private BoxView CreateTabIndicator(int column, string commandPath, string selectedPath)
        {
            var indicator = new BoxView
            {
                Margin = new Thickness(0, 0, 0, 20),
                HeightRequest = 1
            };
            Grid.SetRow(indicator, 1);
            Grid.SetColumn(indicator, column);
            Grid.SetColumnSpan(indicator, 2);
            // Opacity follows the selection flag through BoolToOpacity, while the triggers below
            // set the colour. The indicator is also tappable, so it selects its tab too.
            indicator.SetBinding(VisualElement.OpacityProperty, new Binding(selectedPath, converter: (IValueConverter)Resources["BoolToOpacity"]));
            indicator.GestureRecognizers.Add(CreateTapGesture(commandPath));

            var selectedTrigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding(selectedPath),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = Color.FromHex("#0A5CD2") });
            indicator.Triggers.Add(selectedTrigger);

            var unselectedTrigger = new DataTrigger(typeof(BoxView))
            {
                Binding = new Binding(selectedPath),
                Value = "False"
            };
            unselectedTrigger.Setters.Add(new Setter { Property = BoxView.ColorProperty, Value = Color.Black });
            indicator.Triggers.Add(unselectedTrigger);

            return indicator;
        }

        private static RefreshView CreateActivityList(string visiblePath, string itemsPath, string emptyText, DataTemplate itemTemplate)
        {
            var refreshView = new RefreshView
            {
                Margin = new Thickness(0, 0, 0, 15)
            };
            Grid.SetRow(refreshView, 2);
            Grid.SetColumn(refreshView, 0);
            Grid.SetColumnSpan(refreshView, 4);
            // Both lists bind the same refresh command and IsRefreshing flag, so the refresh state
            // is shared between the two tabs.
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshViewCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
            refreshView.SetBinding(VisualElement.IsVisibleProperty, visiblePath);

            // Shown as the EmptyView when the bound items are empty, using the Micro named size on
            // iOS and Small elsewhere.
            var emptyLabel = new Label
            {
                FontSize = Device.GetNamedSize(Device.RuntimePlatform == Device.iOS ? NamedSize.Micro : NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = emptyText
            };

            // SelectionMode None means tapping a row never marks it as selected.
            var collection = new CollectionView
            {
                SelectionMode = SelectionMode.None,
                EmptyView = emptyLabel,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical),
                ItemTemplate = itemTemplate
            };
            collection.SetBinding(ItemsView.ItemsSourceProperty, itemsPath);

            refreshView.Content = new ScrollView
            {
                Content = collection
            };
            return refreshView;
        }
    }

    /// <summary>
    /// One pending entry of the sent list (PendingTransferTemplate.xaml). Bindings in
    /// the XAML resolve against the item the list supplies.
    /// </summary>
    public partial class PendingTransferTemplate : ContentView
    {
        public PendingTransferTemplate() => InitializeComponent();
    }
}
