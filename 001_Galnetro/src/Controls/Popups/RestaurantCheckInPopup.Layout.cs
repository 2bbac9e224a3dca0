/*
 * Builds the check-in form in code: guest counter, six optional contact entries chained by the
 * return key, two checkboxes and buttons.
 */
using Galnetro.Converters;
using Galnetro.I18n;
using Bradelin.Mobile.Core.UI.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls.Popups
{
    public partial class RestaurantCheckInPopup : ContentView
    {
        private EntryMoveNextControl EntryFirstname, EntryLastname, EntryPhone, EntryEmail, EntryAddress, EntryNotes;

        private void InitializeComponent()
        {
            var boolToGridLengthConverter = new BoolToGridLengthConverter();
            var contentRowHeight = 65;
            var resources = new ResourceDictionary();
            resources.Add("BoolToGridLengthConverter", boolToGridLengthConverter);
            resources.Add("ContentRowHeight", contentRowHeight);
            Resources = resources;

            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);

            var rootGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(30, 50),
                RowSpacing = 0
            };
            rootGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AppBackgroundColorInvert");

            void AddAutoRow()
            {
                rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            void AddToggledRow(string visiblePath)
            {
                var row = new RowDefinition();
                row.SetBinding(RowDefinition.HeightProperty, new Binding(visiblePath, converter: boolToGridLengthConverter, converterParameter: contentRowHeight));
                rootGrid.RowDefinitions.Add(row);
            }

            AddAutoRow();
            AddAutoRow();
            AddAutoRow();
            AddAutoRow();
            AddToggledRow("Guest1StationSettingsViewModel.IsFirstnameVisible");
            AddToggledRow("Guest1StationSettingsViewModel.IsLastnameVisible");
            AddToggledRow("Guest1StationSettingsViewModel.IsPhoneNumberVisible");
            AddToggledRow("Guest1StationSettingsViewModel.IsEmailVisible");
            AddToggledRow("Guest1StationSettingsViewModel.IsPostAddressVisible");
            AddToggledRow("Guest1StationSettingsViewModel.IsNotesVisible");
            AddAutoRow();
            AddAutoRow();
            AddAutoRow();
            AddAutoRow();

            var welcomeLabel = new Label
            {
                Margin = new Thickness(0),
                Text = Translate("Welcome"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            welcomeLabel.SetDynamicResource(VisualElement.StyleProperty, "LargeBoldLabel");
            welcomeLabel.FontSize = 20;
            welcomeLabel.SetDynamicResource(Label.TextColorProperty, "ColorAccentDark");
            Grid.SetRow(welcomeLabel, 0);
            rootGrid.Children.Add(welcomeLabel);

            var personsLabel = new Label
            {
                Margin = new Thickness(0, 15, 0, 0),
                Text = Translate("HowManyPersonsText"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            personsLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabel");
            personsLabel.SetDynamicResource(Label.TextColorProperty, "ColorAccentDark");
            Grid.SetRow(personsLabel, 2);
            rootGrid.Children.Add(personsLabel);

            var guestsGrid = new Grid
            {
                Margin = new Thickness(0, 15, 0, 0),
                Padding = new Thickness(0),
                ColumnSpacing = 10
            };
            guestsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });
            guestsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            guestsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var decrementButton = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "-",
                FontSize = 30,
                CornerRadius = 15
            };
            decrementButton.SetDynamicResource(VisualElement.StyleProperty, "MenuButton");
            decrementButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorRed");
            decrementButton.BorderWidth = 0;
            decrementButton.SetBinding(Button.CommandProperty, new Binding("DecrementNumberOfGuests"));
            Grid.SetColumn(decrementButton, 0);
            guestsGrid.Children.Add(decrementButton);

            var guestsFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                CornerRadius = 15f,
                HasShadow = false,
                BackgroundColor = Color.Transparent
            };
            guestsFrame.SetDynamicResource(Frame.BorderColorProperty, "ColorAccentDark");
            var guestsLabel = new Label();
            guestsLabel.SetBinding(Label.TextProperty, new Binding("GuestRegistrationDetails.NumberOfGuests"));
            guestsLabel.SetDynamicResource(VisualElement.StyleProperty, "ExtraLargeLabel");
            guestsLabel.FontSize = 30;
            guestsLabel.SetDynamicResource(Label.TextColorProperty, "ColorAccentDark");
            guestsLabel.HorizontalTextAlignment = TextAlignment.Center;
            guestsLabel.VerticalTextAlignment = TextAlignment.Center;
            guestsFrame.Content = guestsLabel;
            Grid.SetColumn(guestsFrame, 1);
            guestsGrid.Children.Add(guestsFrame);

            var incrementButton = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Text = "+",
                FontSize = 30,
                CornerRadius = 15
            };
            incrementButton.SetDynamicResource(VisualElement.StyleProperty, "MenuButton");
            incrementButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorGreenLight");
            incrementButton.SetDynamicResource(Button.BorderColorProperty, "ColorGreenLight");
            incrementButton.SetBinding(Button.CommandProperty, new Binding("IncrementNumberOfGuests"));
            Grid.SetColumn(incrementButton, 2);
            guestsGrid.Children.Add(incrementButton);

            Grid.SetRow(guestsGrid, 3);
            rootGrid.Children.Add(guestsGrid);

            EntryFirstname = new EntryMoveNextControl();
            EntryLastname = new EntryMoveNextControl();
            EntryPhone = new EntryMoveNextControl();
            EntryEmail = new EntryMoveNextControl();
            EntryAddress = new EntryMoveNextControl();
            EntryNotes = new EntryMoveNextControl();

            void AddEntryFrame(int row, string visiblePath, View entry)
            {
                var frame = new Frame();
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
                frame.SetDynamicResource(VisualElement.StyleProperty, "EntryFrame");
                frame.Content = entry;
                Grid.SetRow(frame, row);
                rootGrid.Children.Add(frame);
            }

            EntryFirstname.NextEntry = EntryLastname;
            EntryFirstname.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.FirstNamePlaceholder"));
            EntryFirstname.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestName", BindingMode.TwoWay));
            AddEntryFrame(4, "Guest1StationSettingsViewModel.IsFirstnameVisible", EntryFirstname);

            EntryLastname.NextEntry = EntryPhone;
            EntryLastname.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.LastNamePlaceholder"));
            EntryLastname.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestLastName", BindingMode.TwoWay));
            AddEntryFrame(5, "Guest1StationSettingsViewModel.IsLastnameVisible", EntryLastname);

            EntryPhone.SetValue(EntryMoveNextControl.IsBorderlessProperty, true);
            EntryPhone.NextEntry = EntryEmail;
            EntryPhone.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.PhoneNumberPlaceholder"));
            EntryPhone.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestPhone", BindingMode.TwoWay));
            EntryPhone.Keyboard = Keyboard.Telephone;
            AddEntryFrame(6, "Guest1StationSettingsViewModel.IsPhoneNumberVisible", EntryPhone);

            EntryEmail.SetValue(EntryMoveNextControl.IsBorderlessProperty, true);
            EntryEmail.NextEntry = EntryAddress;
            EntryEmail.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.EmailPlaceholder", BindingMode.OneTime));
            EntryEmail.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestEmail", BindingMode.TwoWay));
            EntryEmail.Keyboard = Keyboard.Email;
            AddEntryFrame(7, "Guest1StationSettingsViewModel.IsEmailVisible", EntryEmail);

            EntryAddress.SetValue(EntryMoveNextControl.IsBorderlessProperty, true);
            EntryAddress.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.PostAddressPlaceholder", BindingMode.OneTime));
            EntryAddress.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestAddress", BindingMode.TwoWay));
            AddEntryFrame(8, "Guest1StationSettingsViewModel.IsPostAddressVisible", EntryAddress);

            EntryNotes.SetValue(EntryMoveNextControl.IsBorderlessProperty, true);
            EntryNotes.SetBinding(Entry.PlaceholderProperty, new Binding("Guest1StationSettingsViewModel.NotesPlaceholder", BindingMode.TwoWay));
            EntryNotes.SetBinding(Entry.TextProperty, new Binding("GuestRegistrationDetails.GuestNotes", BindingMode.TwoWay));
            AddEntryFrame(9, "Guest1StationSettingsViewModel.IsNotesVisible", EntryNotes);

            var rememberCheckBox = new Syncfusion.XForms.Buttons.SfCheckBox();
            rememberCheckBox.Text = Translate("RememberGuestRegistrationDetails");
            rememberCheckBox.SetValue(Syncfusion.XForms.Buttons.ToggleButton.LineBreakModeProperty, Syncfusion.XForms.Buttons.LineBreakMode.WordWrap);
            rememberCheckBox.SetBinding(Syncfusion.XForms.Buttons.ToggleButton.IsCheckedProperty, new Binding("GuestRegistrationDetails.RememberDetails"));
            Grid.SetRow(rememberCheckBox, 10);
            rootGrid.Children.Add(rememberCheckBox);

            var dsgvoCheckBox = new Syncfusion.XForms.Buttons.SfCheckBox();
            dsgvoCheckBox.SetBinding(Syncfusion.XForms.Buttons.ToggleButton.TextProperty, new Binding("DsgvoConfirmText"));
            dsgvoCheckBox.SetValue(Syncfusion.XForms.Buttons.ToggleButton.LineBreakModeProperty, Syncfusion.XForms.Buttons.LineBreakMode.WordWrap);
            dsgvoCheckBox.SetBinding(Syncfusion.XForms.Buttons.ToggleButton.IsCheckedProperty, new Binding("IsDsgvoConfirmed"));
            Grid.SetRow(dsgvoCheckBox, 11);
            rootGrid.Children.Add(dsgvoCheckBox);

            var checkInButton = new Button
            {
                Margin = new Thickness(0, 15, 0, 0),
                HeightRequest = 50,
                Text = Translate("CheckIn")
            };
            checkInButton.SetDynamicResource(VisualElement.StyleProperty, "MenuButton");
            checkInButton.SetBinding(Button.CommandProperty, new Binding("RestaurantCheckInCommand"));
            Grid.SetRow(checkInButton, 12);
            rootGrid.Children.Add(checkInButton);

            var cancelButton = new Button
            {
                Margin = new Thickness(0, 15, 0, 0),
                HeightRequest = 50,
                Text = Translate("Cancel")
            };
            cancelButton.SetDynamicResource(VisualElement.StyleProperty, "MenuButtonInvert");
            cancelButton.Clicked += CancelButton_OnClicked;
            Grid.SetRow(cancelButton, 13);
            rootGrid.Children.Add(cancelButton);

            Content = rootGrid;
        }
    }
}
