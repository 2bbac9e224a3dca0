/*
 * Supplies the item template for GuestStationPage's opening-hours list. Each item is a two-column
 * grid holding two pairs of labels bound to DayString and OpenHourString. The bold pair shows only
 * when the item's IsToday is true, and the other pair shows otherwise. Styles and the negating
 * converter are fetched by key through FindStaticResource.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
	public partial class GuestStationPage : Bradelin.Mobile.Core.ContentPageBase<Galnetro.ViewModels.GuestStationViewModel>
	{
		private DataTemplate CreateBusinessHourTemplate()
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid
				{
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					ColumnSpacing = 2
				};
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				// Star widths 1 and 2 give the day a third of the row and the hours two thirds.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

				// Rows for any other day
				grid.Children.Add(CreateBusinessHourLabel(0, "DayString", "RegularLabel", false));
				grid.Children.Add(CreateBusinessHourLabel(1, "OpenHourString", "SmallLabel", false));

				// Rows for today, shown in bold
				grid.Children.Add(CreateBusinessHourLabel(0, "DayString", "BoldLabel", true));
				grid.Children.Add(CreateBusinessHourLabel(1, "OpenHourString", "SmallBoldLabel", true));

				return grid;
			});
		}

		private Label CreateBusinessHourLabel(int column, string textPath, string styleKey, bool isToday)
		{
			var label = new Label();
			Grid.SetColumn(label, column);

			if (isToday)
				label.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsToday"));
			else
				label.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsToday", converter: FindStaticResource("NegateBoolean") as IValueConverter));

			label.SetBinding(Label.TextProperty, new Binding(textPath));
			label.Style = FindStaticResource(styleKey) as Style;

			if (isToday)
				label.FontAttributes = FontAttributes.Bold;

			label.HorizontalTextAlignment = TextAlignment.Start;
			label.VerticalTextAlignment = TextAlignment.End;
			return label;
		}

		/// <summary>
		/// Checks the page's own resources before the application's and returns null when neither
		/// has the key. A missing style then leaves the label unstyled, and a missing converter
		/// leaves the IsToday binding unnegated.
		/// </summary>
		private object FindStaticResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
