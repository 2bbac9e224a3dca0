using Galnetro.ViewModels;
using Bradelin.Mobile.Core.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantCheckInPopup : ContentView
    {
        public RestaurantCheckInPopup()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var decrementButton = new Button { Text = "-" };
            decrementButton.SetBinding(Button.CommandProperty, nameof(GuestStationViewModel.DecrementNumberOfGuests));

            var numberOfGuestsLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            numberOfGuestsLabel.SetBinding(Label.TextProperty, "GuestRegistrationDetails.NumberOfGuests");

            var incrementButton = new Button { Text = "+" };
            incrementButton.SetBinding(Button.CommandProperty, nameof(GuestStationViewModel.IncrementNumberOfGuests));

            var numberOfGuestsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Children = { decrementButton, numberOfGuestsLabel, incrementButton }
            };

            EntryUsername = CreateEntry(
                "Guest1StationSettingsViewModel.IsFirstnameVisible",
                "Guest1StationSettingsViewModel.FirstNamePlaceholder",
                "GuestRegistrationDetails.GuestName");
            EntryLastname = CreateEntry(
                "Guest1StationSettingsViewModel.IsLastnameVisible",
                "Guest1StationSettingsViewModel.LastNamePlaceholder",
                "GuestRegistrationDetails.GuestLastName");
            EntryPhone = CreateEntry(
                "Guest1StationSettingsViewModel.IsPhoneNumberVisible",
                "Guest1StationSettingsViewModel.PhoneNumberPlaceholder",
                "GuestRegistrationDetails.GuestPhone");
            EntryEmail = CreateEntry(
                "Guest1StationSettingsViewModel.IsEmailVisible",
                "Guest1StationSettingsViewModel.EmailPlaceholder",
                "GuestRegistrationDetails.GuestEmail");
            EntryAddress = CreateEntry(
                "Guest1StationSettingsViewModel.IsPostAddressVisible",
                "Guest1StationSettingsViewModel.PostAddressPlaceholder",
                "GuestRegistrationDetails.GuestAddress");
            Notes = CreateEntry(
                "Guest1StationSettingsViewModel.IsNotesVisible",
                "Guest1StationSettingsViewModel.NotesPlaceholder",
                "GuestRegistrationDetails.GuestNotes");

            var rememberDetailsCheckBox = new CheckBox();
            rememberDetailsCheckBox.SetBinding(CheckBox.IsCheckedProperty, "GuestRegistrationDetails.RememberDetails");

            var dsgvoCheckBox = new CheckBox();
            dsgvoCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(GuestStationViewModel.IsDsgvoConfirmed));

            var dsgvoLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            dsgvoLabel.SetBinding(Label.TextProperty, nameof(GuestStationViewModel.DsgvoConfirmText));

            var dsgvoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { dsgvoCheckBox, dsgvoLabel }
            };

            var checkInButton = new Button { Text = "Check-in" };
            checkInButton.SetBinding(Button.CommandProperty, nameof(GuestStationViewModel.RestaurantCheckInCommand));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        numberOfGuestsLayout,
                        EntryUsername,
                        EntryLastname,
                        EntryPhone,
                        EntryEmail,
                        EntryAddress,
                        Notes,
                        rememberDetailsCheckBox,
                        dsgvoLayout,
                        checkInButton
                    }
                }
            };
        }

        private static EntryMoveNextControl CreateEntry(string isVisiblePath, string placeholderPath, string textPath)
        {
            var entry = new EntryMoveNextControl();
            entry.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            entry.SetBinding(Entry.PlaceholderProperty, placeholderPath);
            entry.SetBinding(Entry.TextProperty, textPath, BindingMode.TwoWay);
            return entry;
        }
    }
}
