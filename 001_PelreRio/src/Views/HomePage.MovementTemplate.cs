/*
 * Builds the row template for the home page's movements list as a three-by-three grid bound to
 * each item's MovementType, UserToName, Date and Amount. The icon, date and amount get their
 * display values from converters that FindResource looks up, checking the page's resources before
 * the application's. A hidden label holding MovementType is handed to the amount converter so the
 * amount can be shown according to the movement type.
 */
using PelreRio.Helpers;
using PelreRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class HomePage : BasePage
    {
		// Row of the movements list: activity icon, counterpart name, date and amount.
		DataTemplate CreateMovementItemTemplate()
		{
			// The factory runs for each row the list creates, so no control is shared between rows
			// and every binding resolves against that row's item.
			return new DataTemplate(() =>
			{
				var itemGrid = new Grid
				{
					RowSpacing = 0,
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = GridLength.Auto },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
					}
				};

				// Fixed 68 by 68 cell spanning rows 0 and 1, so the name and date stack beside the
				// icon.
				var iconGrid = new Grid
				{
					Margin = new Thickness(10, 0),
					RowSpacing = 0,
					RowDefinitions = { new RowDefinition { Height = 68 } },
					ColumnDefinitions = { new ColumnDefinition { Width = 68 } }
				};
				Grid.SetRow(iconGrid, 0);
				Grid.SetColumn(iconGrid, 0);
				Grid.SetRowSpan(iconGrid, 2);

				var iconFrame = new Frame
				{
					Padding = new Thickness(0),
					HasShadow = false,
					CornerRadius = Device.RuntimePlatform == Device.Android ? 36 : Device.RuntimePlatform == Device.iOS ? 34 : 0,
					WidthRequest = 68,
					HeightRequest = 68,
					BorderColor = Color.FromHex("#24358F"),
					BackgroundColor = Color.White,
					IsClippedToBounds = true
				};

				var icon = new Image
				{
					HorizontalOptions = LayoutOptions.CenterAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				icon.SetBinding(Image.SourceProperty, new Binding("MovementType", converter: (IValueConverter)FindResource("DisplayActivityIcon")));

				iconFrame.Content = icon;
				iconGrid.Children.Add(iconFrame);
				itemGrid.Children.Add(iconGrid);

				var userNameLabel = new Label
				{
					VerticalTextAlignment = TextAlignment.End,
					FontSize = 16,
					FontFamily = "Poppins_Regular",
					TextColor = Color.Black
				};
				Grid.SetRow(userNameLabel, 0);
				Grid.SetColumn(userNameLabel, 1);
				userNameLabel.SetBinding(Label.TextProperty, new Binding("UserToName"));
				itemGrid.Children.Add(userNameLabel);

				var dateLabel = new Label
				{
					VerticalTextAlignment = TextAlignment.Start,
					FontSize = 13,
					FontFamily = "Poppins_Regular",
					TextColor = Color.FromHex("#585858")
				};
				Grid.SetRow(dateLabel, 1);
				Grid.SetColumn(dateLabel, 1);
				dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: (IValueConverter)FindResource("DateTimeHumanizer")));
				itemGrid.Children.Add(dateLabel);

				// Never shown; its Text tracks MovementType so that the Label itself can serve as
				// the amount converter's parameter.
				var movementTypeText = new Label
				{
					IsVisible = false
				};
				Grid.SetRow(movementTypeText, 0);
				Grid.SetRowSpan(movementTypeText, 2);
				Grid.SetColumn(movementTypeText, 2);
				movementTypeText.SetBinding(Label.TextProperty, new Binding("MovementType"));
				itemGrid.Children.Add(movementTypeText);

				var amountLabel = new Label
				{
					HorizontalTextAlignment = TextAlignment.End,
					VerticalTextAlignment = TextAlignment.Center,
					FontSize = 16,
					FontFamily = "Poppins_Regular",
					TextColor = Color.Black
				};
				Grid.SetRow(amountLabel, 0);
				Grid.SetRowSpan(amountLabel, 2);
				Grid.SetColumn(amountLabel, 2);
				// The converter parameter is the hidden Label object, not a string, so the
				// converter must read the type from that label.
				amountLabel.SetBinding(Label.TextProperty, new Binding("Amount", converter: (IValueConverter)FindResource("AmountToExtendedAmount"), converterParameter: movementTypeText));
				itemGrid.Children.Add(amountLabel);

				var separator = new BoxView
				{
					Margin = new Thickness(0, 15),
					HeightRequest = 1,
					Color = Color.FromHex("#858C94")
				};
				// Row 2 spans columns 1 and 2, so the line runs under the text and amount but
				// leaves the icon column clear.
				Grid.SetRow(separator, 2);
				Grid.SetColumn(separator, 1);
				Grid.SetColumnSpan(separator, 2);
				itemGrid.Children.Add(separator);

				return itemGrid;
			});
		}

		object FindResource(string key)
		{
			// A key found on the page wins over an application resource with the same name.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;

			// If the key is also missing here, the indexer throws instead of returning null.
			return Application.Current.Resources[key];
		}
	}
}
