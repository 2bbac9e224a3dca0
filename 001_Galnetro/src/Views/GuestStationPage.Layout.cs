/*
 * Builds GuestStationPage in code: a header, a scrolling details grid whose overlapping pairs
 * (health status, check-in/check-out) switch on bound flags, a map, and overlays for the check-in
 * popup and busy state.
 */
using Bradelin.Mobile.Core;
using Galnetro.Controls;
using Galnetro.Controls.Popups;
using Galnetro.I18n;
using Galnetro.ViewModels;
using Syncfusion.ListView.XForms;
using Syncfusion.SfMaps.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
    public partial class GuestStationPage : ContentPageBase<GuestStationViewModel>
    {
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private void InitializeComponent()
        {
            BackgroundColor = GetResource<Color>("AppBackgroundColor");
            SetValue(NavigationPage.HasNavigationBarProperty, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            SetValue(Xamarin.Forms.Page.PaddingProperty, new Thickness(0));

            var rootGrid = new Grid
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(170) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var backgroundImage = new BackgroundImage();
            backgroundImage.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            Grid.SetRow(backgroundImage, 0);
            Grid.SetRowSpan(backgroundImage, 3);
            backgroundImage.SetValue(Galnetro.Controls.BackgroundImage.ShowWithLogoProperty, false);
            rootGrid.Children.Add(backgroundImage);

            var header = new Header();
            Grid.SetRow(header, 0);
            header.SetValue(Header.HasBackButtonProperty, true);
            header.SetValue(Header.HeaderImageSourceProperty, ImageSource.FromFile("header"));
            rootGrid.Children.Add(header);

            var contentGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(contentGrid, 1);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var titleStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                BackgroundColor = GetResource<Color>("ColorAccentDark")
            };
            Grid.SetRow(titleStack, 0);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "Model.Name");
            nameLabel.Style = GetResource<Style>("LargeLabel");
            nameLabel.HorizontalTextAlignment = TextAlignment.Start;
            nameLabel.VerticalTextAlignment = TextAlignment.Center;
            titleStack.Children.Add(nameLabel);
            contentGrid.Children.Add(titleStack);

            var scrollView = new ScrollView
            {
                Margin = new Thickness(0, 0, 0, -5),
                Padding = new Thickness(10, 5, 10, 10),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(scrollView, 1);

            var detailsGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 10,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(42) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(96) });

            // Health check passed
            var okFrame = new Frame { Margin = new Thickness(0) };
            Grid.SetRow(okFrame, 0);
            Grid.SetColumn(okFrame, 0);
            Grid.SetColumnSpan(okFrame, 2);
            okFrame.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("HasGuestWarning", converter: GetResource<IValueConverter>("NegateBoolean")));
            okFrame.Style = GetResource<Style>("FrameCovidOk");

            var okGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 20
            };
            okGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            okGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var okIcon = new Image
            {
                Source = ImageSource.FromFile("icon_check"),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(okIcon, 0);
            okGrid.Children.Add(okIcon);

            var okStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 2,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(okStack, 1);

            var okHeaderLabel = new Label
            {
                Text = Translate("CovidHeader"),
                Style = GetResource<Style>("RegularLabel"),
                TextColor = GetResource<Color>("ColorCovidTextOk"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            okStack.Children.Add(okHeaderLabel);

            var okTextLabel = new Label
            {
                Text = Translate("CovidOkText"),
                Style = GetResource<Style>("SmallLabel"),
                FontSize = 10,
                Margin = new Thickness(0, 0, 20, 0),
                TextColor = GetResource<Color>("ColorCovidTextOk"),
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            okStack.Children.Add(okTextLabel);
            okGrid.Children.Add(okStack);
            okFrame.Content = okGrid;
            detailsGrid.Children.Add(okFrame);

            // Health check warning
            var warnFrame = new Frame { Margin = new Thickness(0) };
            Grid.SetRow(warnFrame, 0);
            Grid.SetColumn(warnFrame, 0);
            Grid.SetColumnSpan(warnFrame, 2);
            warnFrame.SetBinding(VisualElement.IsVisibleProperty, "HasGuestWarning");
            warnFrame.Style = GetResource<Style>("FrameCovidWarn");

            var warnGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                ColumnSpacing = 20
            };
            warnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            warnGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var warnIcon = new Image
            {
                Source = ImageSource.FromFile("icon_fatal"),
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(warnIcon, 0);
            warnGrid.Children.Add(warnIcon);

            var warnStack = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Spacing = 2,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetColumn(warnStack, 1);

            var warnHeaderLabel = new Label
            {
                Text = Translate("CovidHeader"),
                Style = GetResource<Style>("RegularLabel"),
                TextColor = GetResource<Color>("ColorCovidTextWarn"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            warnStack.Children.Add(warnHeaderLabel);

            var warnTextLabel = new Label();
            warnTextLabel.SetBinding(Label.TextProperty, "GuestWarningText");
            warnTextLabel.Style = GetResource<Style>("SmallLabel");
            warnTextLabel.FontSize = 10;
            warnTextLabel.Margin = new Thickness(0, 0, 20, 0);
            warnTextLabel.TextColor = GetResource<Color>("ColorCovidTextWarn");
            warnTextLabel.HorizontalTextAlignment = TextAlignment.Start;
            warnTextLabel.LineBreakMode = LineBreakMode.WordWrap;
            warnStack.Children.Add(warnTextLabel);
            warnGrid.Children.Add(warnStack);
            warnFrame.Content = warnGrid;
            detailsGrid.Children.Add(warnFrame);

            // Opening hours
            var openingHoursGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 5
            };
            Grid.SetRow(openingHoursGrid, 1);
            Grid.SetColumn(openingHoursGrid, 0);
            openingHoursGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            openingHoursGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var openingHoursLabel = new Label
            {
                Text = Translate("OpeningHours"),
                Style = GetResource<Style>("LargeBoldLabel"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(openingHoursLabel, 0);
            openingHoursGrid.Children.Add(openingHoursLabel);

            var openingHoursList = new SfListView();
            Grid.SetRow(openingHoursList, 1);
            openingHoursList.SetBinding(SfListView.ItemsSourceProperty, "BusinessHours");
            openingHoursList.SetValue(SfListView.ItemSizeProperty, 20d);
            openingHoursList.SetValue(Grid.RowSpacingProperty, 2d);
            openingHoursList.SetValue(SfListView.SelectionModeProperty, Syncfusion.ListView.XForms.SelectionMode.Multiple);
            openingHoursList.SetBinding(VisualElement.HeightRequestProperty, "OpenHoursHeight");
            openingHoursList.SetValue(SfListView.IsScrollingEnabledProperty, false);
            openingHoursList.SetValue(SfListView.IsScrollBarVisibleProperty, false);
            openingHoursList.BackgroundColor = Color.Transparent;
            openingHoursList.SetValue(SfListView.ItemTemplateProperty, CreateBusinessHourTemplate());
            openingHoursGrid.Children.Add(openingHoursList);
            detailsGrid.Children.Add(openingHoursGrid);

            // Menu
            var menuGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(menuGrid, 1);
            Grid.SetColumn(menuGrid, 1);
            menuGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            menuGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var menuButton = new CustomButton();
            Grid.SetRow(menuButton, 0);
            Grid.SetColumn(menuButton, 1);
            menuButton.SetValue(CustomButton.ButtonCornerRadiusProperty, 5f);
            menuButton.SetValue(CustomButton.ButtonBackgroundColorProperty, Color.Transparent);
            menuButton.ButtonBorderColor = GetResource<Color>("ColorAccent");
            menuButton.SetBinding(CustomButton.ButtonImageSourceProperty, "MenuIcon");
            menuButton.SetBinding(CustomButton.ButtonTextProperty, "Menu");
            menuButton.Clicked += MenuButton_OnTapped;
            menuGrid.Children.Add(menuButton);
            detailsGrid.Children.Add(menuGrid);

            // Check-out / check-in
            var checkOutButton = new Button { Margin = new Thickness(0) };
            Grid.SetRow(checkOutButton, 2);
            Grid.SetColumn(checkOutButton, 0);
            Grid.SetColumnSpan(checkOutButton, 2);
            checkOutButton.Text = Translate("CheckOut");
            checkOutButton.SetBinding(VisualElement.IsVisibleProperty, "CanCheckout");
            checkOutButton.Style = GetResource<Style>("MenuButton");
            checkOutButton.Clicked += CheckOutButton_OnClicked;
            detailsGrid.Children.Add(checkOutButton);

            var checkInButton = new Button { Margin = new Thickness(0) };
            Grid.SetRow(checkInButton, 2);
            Grid.SetColumn(checkInButton, 0);
            Grid.SetColumnSpan(checkInButton, 2);
            checkInButton.Text = Translate("CheckIn");
            checkInButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CanCheckout", converter: GetResource<IValueConverter>("NegateBoolean")));
            checkInButton.Style = GetResource<Style>("MenuButton");
            checkInButton.Clicked += CheckInButton_OnClicked;
            detailsGrid.Children.Add(checkInButton);

            var initBusyFrame = new Frame();
            Grid.SetRow(initBusyFrame, 2);
            Grid.SetColumn(initBusyFrame, 0);
            Grid.SetColumnSpan(initBusyFrame, 2);
            initBusyFrame.SetBinding(VisualElement.IsVisibleProperty, "IsInitBusy");
            initBusyFrame.Style = GetResource<Style>("MenuButtonFrame");

            var initBusyIndicator = new ActivityIndicator
            {
                HeightRequest = 30,
                IsRunning = true,
                Color = GetResource<Color>("ColorTextPrimary"),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            initBusyFrame.Content = initBusyIndicator;
            detailsGrid.Children.Add(initBusyFrame);

            // Contact
            var contactGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 10
            };
            Grid.SetRow(contactGrid, 3);
            Grid.SetColumn(contactGrid, 0);
            Grid.SetColumnSpan(contactGrid, 2);
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            contactGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var contactLabel = new Label
            {
                Text = Translate("Contact"),
                Style = GetResource<Style>("LargeBoldLabel"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            contactGrid.Children.Add(contactLabel);
            detailsGrid.Children.Add(contactGrid);

            // Journey
            var journeyGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 5
            };
            Grid.SetRow(journeyGrid, 4);
            Grid.SetColumn(journeyGrid, 0);
            Grid.SetColumnSpan(journeyGrid, 2);
            journeyGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            journeyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            journeyGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var journeyLabel = new Label
            {
                Text = Translate("Journey"),
                Style = GetResource<Style>("LargeBoldLabel"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(journeyLabel, 0);
            journeyGrid.Children.Add(journeyLabel);

            var addressLabel = new Label();
            Grid.SetRow(addressLabel, 1);
            addressLabel.SetBinding(Label.TextProperty, "Model.Address.DisplayText");
            addressLabel.HeightRequest = 60;
            addressLabel.Style = GetResource<Style>("RegularLabel");
            addressLabel.LineBreakMode = LineBreakMode.WordWrap;
            addressLabel.HorizontalTextAlignment = TextAlignment.Start;
            journeyGrid.Children.Add(addressLabel);

            var mapFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Grid.SetRow(mapFrame, 2);
            mapFrame.SetBinding(VisualElement.IsVisibleProperty, "IsMapVisible");
            mapFrame.HeightRequest = 300;
            mapFrame.CornerRadius = 15f;
            mapFrame.HasShadow = false;

            var map = new SfMaps { Margin = new Thickness(0) };
            map.SetValue(SfMaps.EnableZoomingProperty, false);
            map.SetValue(SfMaps.EnablePanningProperty, false);
            map.SetValue(SfMaps.ZoomLevelProperty, 1);
            map.IsEnabled = true;
            map.HorizontalOptions = LayoutOptions.Fill;
            map.VerticalOptions = LayoutOptions.Fill;

            var imageryLayer = new ImageryLayer();
            imageryLayer.RequestTileUri += ImageryLayer_RequestTileUri;
            imageryLayer.SetBinding(ImageryLayer.GeoCoordinatesProperty, "GeoPosition");
            imageryLayer.SetValue(ImageryLayer.RadiusProperty, 0.1);
            imageryLayer.SetValue(ImageryLayer.DistanceTypeProperty, DistanceType.KiloMeter);
            imageryLayer.SetValue(ImageryLayer.ResetOnDoubleTapProperty, false);

            var markerSettings = new MapMarkerSetting
            {
                IconColor = GetResource<Color>("ColorAccent")
            };
            markerSettings.SetValue(MapMarkerSetting.IconSizeProperty, 12d);
            markerSettings.SetValue(MapMarkerSetting.MarkerIconProperty, MapMarkerIcon.Square);
            imageryLayer.SetValue(MapLayer.MarkerSettingsProperty, markerSettings);

            var stationMarker = new MapMarker();
            stationMarker.SetBinding(MapMarker.LabelProperty, "Model.Name");
            stationMarker.SetBinding(MapMarker.LatitudeProperty, "Latitude");
            stationMarker.SetBinding(MapMarker.LongitudeProperty, "Longitude");
            imageryLayer.Markers.Add(stationMarker);
            map.Layers.Add(imageryLayer);
            mapFrame.Content = map;
            journeyGrid.Children.Add(mapFrame);
            detailsGrid.Children.Add(journeyGrid);

            scrollView.Content = detailsGrid;
            contentGrid.Children.Add(scrollView);
            rootGrid.Children.Add(contentGrid);

            var menuBar = new MenuBar();
            Grid.SetRow(menuBar, 2);
            rootGrid.Children.Add(menuBar);

            var checkInPopupScrollView = new ScrollView();
            Grid.SetRow(checkInPopupScrollView, 0);
            Grid.SetRowSpan(checkInPopupScrollView, 3);
            checkInPopupScrollView.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckInPopup");
            checkInPopupScrollView.Content = new RestaurantCheckInPopup();
            rootGrid.Children.Add(checkInPopupScrollView);

            var busyIndicator = new PageBusyIndicator();
            Grid.SetRow(busyIndicator, 0);
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(PageBusyIndicator.IsBusyProperty, "IsBusy");
            busyIndicator.SetBinding(PageBusyIndicator.IsBusyTextProperty, "IsBusyText");
            busyIndicator.Opacity = 0.5;
            rootGrid.Children.Add(busyIndicator);

            Content = rootGrid;
        }
    }
}
