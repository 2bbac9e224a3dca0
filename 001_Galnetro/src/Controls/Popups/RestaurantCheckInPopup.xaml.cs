/*
 * A check-in popup view that tracks whether either of its two text entries has focus and asks for
 * confirmation before closing. Both entries share one flag, set by their focus handlers on the
 * main thread under a lock. A background tap reads that flag under the same lock and does nothing
 * while an entry is focused. Otherwise, like the cancel button, it shows a yes/no dialog and
 * clears the view model's popup flag only on confirmation.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.I18n;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Services.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestaurantCheckInPopup : ContentView
    {
        /// <summary>
        /// True after either entry raises Focused, false after either raises Unfocused; it is read
        /// only by the background tap handler.
        /// </summary>
        private bool _entryFocused;
        private volatile object _syncLockEntryFocus = new object();

        /// <summary>
        /// Null when BindingContext is not a GuestStationViewModel.
        /// </summary>
        private GuestStationViewModel ViewModel => BindingContext as GuestStationViewModel;

        public RestaurantCheckInPopup()
        {
            InitializeComponent();

            // Both entries share the same handlers, so they write one shared flag rather than one
            // flag each.
            EntryPhone.Focused += Entry_Focused;
            EntryFirstname.Focused += Entry_Focused;
            EntryPhone.Unfocused += Entry_Unfocused;
            EntryFirstname.Unfocused += Entry_Unfocused;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            // The flag is written in a queued main-thread callback, so the change happens after
            // this event handler has returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (_syncLockEntryFocus)
                {
                    LogService.Instance.LogDebug("Entry_Unfocused");
                    _entryFocused = false;
                }
            });
        }

        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (_syncLockEntryFocus)
                {
                    LogService.Instance.LogDebug("Entry_Focused");
                    _entryFocused = true;
                }
            });
        }

        private void Background_OnTapped(object sender, EventArgs e)
        {
            lock (_syncLockEntryFocus)
            {
                LogService.Instance.LogDebug("Background tapped " + _entryFocused);
                // While an entry is focused, a background tap shows no dialog and leaves the popup
                // open.
                if (_entryFocused)
                {
                    return;
                }
            }

            // The popup is hidden only if the user answers Yes, and answering No leaves it
            // unchanged.
            SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(TranslationResources.CancelCheckinBody,
                TranslationResources.CancelCheckinTitle, TranslationResources.Yes, TranslationResources.No,
                confirmed => { if (confirmed) { ViewModel.ShowCheckInPopup = false; } });
        }

        private void CancelButton_OnClicked(object sender, EventArgs e)
        {
            SimpleIoc.Default.GetInstance<ISofa1DialogService>().ShowMessage(TranslationResources.CancelCheckinBody,
                TranslationResources.CancelCheckinTitle, TranslationResources.Yes, TranslationResources.No,
                confirmed => { if (confirmed) { ViewModel.ShowCheckInPopup = false; } });
        }
    }
}
