/*
 * A Xamarin.Forms header bar that can show a back button, a user icon, a header image and a marker
 * for non-production environments. Each bindable property has a static change callback that copies
 * the new value onto the matching named child element. Tapping back raises BackButtonClicked if
 * anyone subscribed, and otherwise pops the navigation stack. Tapping the user icon pushes a
 * settings page whose view model comes from a service resolved through SimpleIoc. The constructor
 * sets the top padding and the environment marker once, and CheckDevEnvironment refreshes the
 * marker later.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Storage;
using Galnetro.Views.Login;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Modules.Login.ViewModels;
using Bradelin.Mobile.Modules.Login.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Header : ContentView
    {
        #region Events and handlers

        public delegate void ClickedHandler(object sender, EventArgs e);

        /// <summary>
        /// When at least one handler is attached, it replaces the default pop, so the subscriber
        /// must do any navigation itself.
        /// </summary>
        public event ClickedHandler BackButtonClicked;

        #endregion

        #region Bindable properties

        /// <summary>
        /// Change callbacks run only when the value actually changes. Until then, the child
        /// elements keep the visibility set in the XAML, not these false defaults.
        /// </summary>
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.Create(propertyName: nameof(HasBackButton),
            returnType: typeof(bool),
            declaringType: typeof(Header),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null, propertyChanged: HasBackButton_OnChanged);

        public static readonly BindableProperty HasUserIconProperty = BindableProperty.Create(propertyName: nameof(HasUserIcon),
            returnType: typeof(bool),
            declaringType: typeof(Header),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null, propertyChanged: HasUserIconProperty_OnChanged);

        public static readonly BindableProperty HeaderImageSourceProperty = BindableProperty.Create(propertyName: nameof(HeaderImageSource),
            returnType: typeof(ImageSource),
            declaringType: typeof(Header),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null, propertyChanged: HeaderImageSource_OnChanged);

        /// <summary>
        /// Setting this replaces the padding taken from App.SafeAreaPadding in the constructor. For
        /// example, 20 gives Thickness(0, 20, 0, 0): only the top is padded.
        /// </summary>
        public static readonly BindableProperty TopSafeInsetProperty = BindableProperty.Create(propertyName: nameof(TopSafeInset),
            returnType: typeof(double),
            declaringType: typeof(Header),
            defaultValue: 0.0,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null, propertyChanged: TopSafeInsetProperty_OnChanged);

        #endregion

        #region Properties

        public bool HasBackButton
        {
            get => (bool)GetValue(HasBackButtonProperty);
            set => SetValue(HasBackButtonProperty, value);
        }

        public bool HasUserIcon
        {
            get => (bool)GetValue(HasUserIconProperty);
            set => SetValue(HasUserIconProperty, value);
        }

        public ImageSource HeaderImageSource
        {
            get => (ImageSource)GetValue(HeaderImageSourceProperty);
            set => SetValue(HeaderImageSourceProperty, value);
        }

        public double TopSafeInset
        {
            get => (double)GetValue(TopSafeInsetProperty);
            set => SetValue(TopSafeInsetProperty, value);
        }

        #endregion

        #region Constructors

        public Header()
        {
            InitializeComponent();

            // Sets the starting top padding before any TopSafeInset binding applies.
            SafeInset.Padding = new Thickness(0.0, App.SafeAreaPadding.Top, 0, 0);

            // The marker shows for every environment value except Production.
            DevEnvironment.IsVisible = Guest1Database.Instance.Environment != Bradelin.Common.Enums.EnEnvironment.Production;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The constructor checks the environment only once, so call this after the stored
        /// environment changes to update the marker.
        /// </summary>
        public void CheckDevEnvironment()
        {
            DevEnvironment.IsVisible = Guest1Database.Instance.Environment != Bradelin.Common.Enums.EnEnvironment.Production;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Because this is async void, exceptions escape to the caller's context. That is why
        /// PopAsync is wrapped and its failures are logged here rather than thrown.
        /// </summary>
        private async void BackButton_OnTapped(object sender, EventArgs e)
        {
            if (BackButtonClicked != null)
            {
                BackButtonClicked(sender, e);
            }
            else
            {
                try
                {
                    await Navigation.PopAsync();
                }
                catch (Exception exception)
                {
                    ExceptionHandler.Log(exception, true);
                }
            }
        }

        /// <summary>
        /// The view model is built from the current user info each time the icon is tapped, so the
        /// settings page never reuses state from an earlier visit. Failures in resolving the
        /// service or navigating are logged.
        /// </summary>
        private async void UserIcon_OnTapped(object sender, EventArgs e)
        {
            try
            {
                await this.Navigation.PushAsync(new UserSettingsPage
                {
                    BindingContext = new UserSettingsViewModel(SimpleIoc.Default.GetInstance<IUserInfoService>().GetUserInfoViewModel())
                });
            }
            catch (Exception exception)
            {
                ExceptionHandler.Log(exception, true);
            }
        }

        #endregion

        #region Bindable properties delegates

        /// <summary>
        /// A value that is not a bool is ignored, so the button keeps its current visibility.
        /// </summary>
        private static void HasBackButton_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is Header header)
            {
                if (newvalue is bool visible)
                {
                    header.BackButton.IsVisible = visible;
                }
            }
        }

        private static void HasUserIconProperty_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is Header header)
            {
                if (newvalue is bool visible)
                {
                    header.UserIcon.IsVisible = visible;
                }
            }
        }

        private static void HeaderImageSource_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is Header header)
            {
                // Assigning a source also makes the image visible. Nothing in this callback hides
                // the image again.
                if (newvalue is ImageSource imageSource)
                {
                    header.HeaderImage.Source = imageSource;
                    header.HeaderImage.IsVisible = true;
                }
            }
        }

        private static void TopSafeInsetProperty_OnChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is Header header)
            {
                // Only the top edge is set, so any left, right or bottom padding the XAML gave
                // SafeInset is reset to zero.
                if (newvalue is double topSafeInset)
                {
                    header.SafeInset.Padding = new Thickness(0.0, topSafeInset, 0, 0);
                }
            }
        }

        #endregion
    }
}
