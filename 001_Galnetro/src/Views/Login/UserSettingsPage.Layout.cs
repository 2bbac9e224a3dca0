/*
 * Builds the user settings page in code as a root grid holding a background, a header, a scrolling
 * form area and a busy overlay across all three rows. The user data, anonymous registration,
 * password, developer and logout sections all start hidden, and ShowPasswordSection picks which of
 * the first three is shown. Controls bind by path under UserInfoViewModel, or straight to
 * LogoutCommand, on the UserSettingsViewModel that the constructor assigns once the tree exists.
 */
using Galnetro.Controls;
using Galnetro.I18n;
using Galnetro.Services;
using Bradelin.Mobile.Core.UI.Controls;
using Bradelin.Mobile.Modules.Login.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Login
{
    public partial class UserSettingsPage : ContentPage
    {
        /// <summary>
        /// Entries are chained through NextEntry, so each field's next field is the one after it in
        /// the same group.
        /// </summary>
        private EntryMoveNextControl EntryFirstname, EntryLastname, EntryPhone, EntryOldPassword, EntryNewPassword, EntryNewPasswordConfirm;
        private Grid UserSection, PasswordSection;
        private StackLayout AnonymousSection, AdminSection, LogoutButton;
        private Switch DevEnvironmentSwitch;

        public UserSettingsPage()
        {
            // This must run first because it creates the controls and sections that the binding
            // override and ShowPasswordSection dereference.
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Assigning the context triggers OnBindingContextChanged, which applies the bindings
            // to these controls again.
            BindingContext = new UserSettingsViewModel();
            
            // With false, the user data and anonymous sections show and the password section is
            // hidden; the admin and logout sections stay hidden as they were created.
            ShowPasswordSection(false);
        }

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            NavigationPage.SetHasNavigationBar(this, false);

            EntryFirstname = CreateEntry("FirstName", "UserInfoViewModel.Firstname", false);
            EntryLastname = CreateEntry("LastName", "UserInfoViewModel.Lastname", false);
            EntryPhone = CreateEntry("Phone", "UserInfoViewModel.Phone", false);
            EntryFirstname.NextEntry = EntryLastname;
            EntryLastname.NextEntry = EntryPhone;

            EntryOldPassword = CreateEntry("OldPassword", "UserInfoViewModel.OldPassword", true);
            EntryNewPassword = CreateEntry("NewPassword", "UserInfoViewModel.NewPassword", true);
            EntryNewPasswordConfirm = CreateEntry("ConfirmNewPassword", "UserInfoViewModel.ConfirmNewPassword", true);
            EntryOldPassword.NextEntry = EntryNewPassword;
            EntryNewPassword.NextEntry = EntryNewPasswordConfirm;

            var rootGrid = new Grid
            {
                Padding = new Thickness(0),
                RowSpacing = 0,
                BackgroundColor = (Color)Application.Current.Resources["AppBackgroundColorInvert"]
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

            var backgroundImage = new BackgroundImage();
            backgroundImage.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0));
            backgroundImage.SetValue(Galnetro.Controls.BackgroundImage.ShowWithLogoProperty, false);
            Grid.SetRow(backgroundImage, 0);
            Grid.SetRowSpan(backgroundImage, 3);
            rootGrid.Children.Add(backgroundImage);

            var header = new Header();
            header.SetValue(Header.HasBackButtonProperty, true);
            Grid.SetRow(header, 0);
            rootGrid.Children.Add(header);

            var contentGrid = new Grid
            {
                RowSpacing = 20,
                Margin = new Thickness(35, 0, 35, 0)
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // User data
            UserSection = CreateFormSection(0);
            UserSection.Children.Add(CreateTitleLabel("UserdataChange"));
            AddEntryFrame(UserSection, 1, EntryFirstname);
            AddEntryFrame(UserSection, 2, EntryLastname);
            AddEntryFrame(UserSection, 3, EntryPhone);
            var updateUserInfoButton = CreateButton(Translate("UserdataChange"), "UserInfoViewModel.UpdateUserInfoCommand");
            updateUserInfoButton.Margin = new Thickness(0, 10, 0, 0);
            Grid.SetRow(updateUserInfoButton, 4);
            UserSection.Children.Add(updateUserInfoButton);
            contentGrid.Children.Add(UserSection);

            // Anonymous user
            AnonymousSection = CreateStackSection(0);
            var registerButton = new Button
            {
                HeightRequest = 50,
                Text = (string)new Galnetro.I18n.TranslateExtension { Text = "Registration" }.ProvideValue(null),
                Style = GetStyle("MenuButtonDark")
            };
            registerButton.Clicked += RegisterButton_OnClicked;
            AnonymousSection.Children.Add(registerButton);
            contentGrid.Children.Add(AnonymousSection);

            // Password
            PasswordSection = CreateFormSection(1);
            PasswordSection.Children.Add(CreateTitleLabel("ChangePassword"));
            AddEntryFrame(PasswordSection, 1, EntryOldPassword);
            AddEntryFrame(PasswordSection, 2, EntryNewPassword);
            AddEntryFrame(PasswordSection, 3, EntryNewPasswordConfirm);
            var changePasswordButton = CreateButton(Translate("ChangePassword"), "UserInfoViewModel.ChangePasswordCommand");
            changePasswordButton.Margin = new Thickness(0, 10, 0, 0);
            Grid.SetRow(changePasswordButton, 4);
            PasswordSection.Children.Add(changePasswordButton);
            contentGrid.Children.Add(PasswordSection);

            // Developer settings
            AdminSection = CreateStackSection(2);
            AdminSection.Children.Add(CreateTitleLabel("DeveloperSettings"));
            var environmentGrid = new Grid();
            environmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            environmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            environmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            environmentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            environmentGrid.Children.Add(new Label
            {
                Text = Translate("TestEnvironment"),
                Style = GetStyle("LargeLabel")
            });
            DevEnvironmentSwitch = new Switch();
            Grid.SetColumn(DevEnvironmentSwitch, 1);
            Grid.SetRow(DevEnvironmentSwitch, 0);
            DevEnvironmentSwitch.Toggled += DevEnvironmentSwitch_OnToggled;
            environmentGrid.Children.Add(DevEnvironmentSwitch);
            AdminSection.Children.Add(environmentGrid);
            contentGrid.Children.Add(AdminSection);

            // Logout
            LogoutButton = CreateStackSection(3);
            LogoutButton.Children.Add(CreateButton(Translate("LogoffButton"), "LogoutCommand"));
            contentGrid.Children.Add(LogoutButton);

            var scrollView = new ScrollView { Content = contentGrid };
            Grid.SetRow(scrollView, 1);
            rootGrid.Children.Add(scrollView);

            var busyIndicator = new PageBusyIndicator();
            Grid.SetRow(busyIndicator, 0);
            Grid.SetRowSpan(busyIndicator, 3);
            busyIndicator.SetBinding(PageBusyIndicator.IsBusyProperty, new Binding("UserInfoViewModel.IsBusy", BindingMode.TwoWay));
            busyIndicator.SetBinding(PageBusyIndicator.IsBusyTextProperty, new Binding("UserInfoViewModel.IsBusyText", BindingMode.TwoWay));
            rootGrid.Children.Add(busyIndicator);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            return (string)new Bradelin.Mobile.Core.UI.Extensions.TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Style GetStyle(string key)
        {
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// The section has five rows: an auto title row, three 65-unit entry rows (rows 1 to 3,
        /// filled by AddEntryFrame) and an auto row at index 4 for the action button.
        /// </summary>
        private static Grid CreateFormSection(int row)
        {
            var section = new Grid
            {
                RowSpacing = 0,
                IsVisible = false
            };
            Grid.SetRow(section, row);
            section.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            section.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            section.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            section.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            section.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return section;
        }

        private static StackLayout CreateStackSection(int row)
        {
            var section = new StackLayout
            {
                IsVisible = false,
                Orientation = StackOrientation.Vertical,
                Spacing = 15
            };
            Grid.SetRow(section, row);
            return section;
        }

        private static Label CreateTitleLabel(string textKey)
        {
            var label = new Label
            {
                Text = Translate(textKey),
                Style = GetStyle("ExtraLargeBoldLabel"),
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(label, 0);
            return label;
        }

        private static EntryMoveNextControl CreateEntry(string placeholderKey, string bindingPath, bool isPassword)
        {
            var entry = new EntryMoveNextControl
            {
                Placeholder = Translate(placeholderKey),
                IsPassword = isPassword,
                Keyboard = Keyboard.Text
            };
            entry.SetValue(EntryMoveNextControl.IsBorderlessProperty, true);
            entry.SetBinding(Entry.TextProperty, new Binding(bindingPath, BindingMode.TwoWay));
            return entry;
        }

        private static void AddEntryFrame(Grid section, int row, View entry)
        {
            var frame = new Frame
            {
                Style = GetStyle("EntryFrame"),
                Content = entry
            };
            Grid.SetRow(frame, row);
            section.Children.Add(frame);
        }

        /// <summary>
        /// The command path resolves against the page's BindingContext, so "LogoutCommand" targets
        /// the view model itself while the other paths go through UserInfoViewModel.
        /// </summary>
        private static Button CreateButton(string text, string commandPath)
        {
            var button = new Button
            {
                HeightRequest = 50,
                Text = text,
                Style = GetStyle("MenuButtonDark")
            };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            return button;
        }

        /// <summary>
        /// UserSection and AnonymousSection share row 0 of the content grid and PasswordSection
        /// sits in row 1, so passing true hides both row-0 sections and shows only the password
        /// form.
        /// </summary>
        private void ShowPasswordSection(bool isVisible)
        {
            UserSection.IsVisible = !isVisible;
            AnonymousSection.IsVisible = !isVisible;
            PasswordSection.IsVisible = isVisible;
        }
    }
}
