/*
 * Shows the guest station list and keeps its view model's busy state in step with guest
 * registration work. While visible, the page listens for busy messages under the
 * "GuestRegistrationBusyMessage" key. On each appearance it shows a loading text if the
 * registration service has queued items, loads stored check-in info and guest warnings, lets the
 * service replay queued navigation, then clears the busy state and checks push permission.
 */
using Galnetro.Controls;
using Galnetro.Services.GuestRegistrationService;
using Galnetro.Services.GuestRegistrationService.Messages;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.Exceptions;
using System;
using Galnetro.I18n;
using GalaSoft.MvvmLight.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galnetro.Services;

namespace Galnetro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestStationListPage: ContentPageBase<GuestStationListViewModel>
    {
        public GuestStationListPage()
        {
            InitializeComponent();
            // A single space is set as the back-button title that pages pushed from here show.
            NavigationPage.SetBackButtonTitle(this, " ");
        }

        void GuestRegistrationBusyMessage_OnReceived(GuestRegistrationBusyMessage message)
        {
            // Both values are copied as sent, so an empty text from the sender clears the label.
            ViewModel.IsBusy = message.IsBusy;
            ViewModel.IsBusyText = message.IsBusyText;
        }

        async void TestCheckInButton_OnClicked(object sender, EventArgs e)
        {
            var guestRegistrationService = SimpleIoc.Default.GetInstance<IGuestRegistrationService>();
            try
            {
                await guestRegistrationService.CheckInAsync("https://guestregistration.example?scope=Sofa1GuestRegistration&sid=739ce420-cde1-46b1-b864-17ad1877d17d&tid=2513", new GuestStationPage());
            }
            catch (Exception ex)
            {
                // The error is logged here instead of escaping an async void handler, where it
                // would be unobserved.
                ExceptionHandler.Log(ex, true);
            }
        }

        protected override async void OnAppearing()
        {
            // Subscribing first lets busy messages sent during the dequeue below reach the view
            // model.
            MessagingCenter.Instance.Subscribe<GuestRegistrationBusyMessage>(this, "GuestRegistrationBusyMessage", GuestRegistrationBusyMessage_OnReceived);

            if (SimpleIoc.Default.GetInstance<IGuestRegistrationService>().HasQueuedItems())
            {
                ViewModel.IsBusy = true;
                ViewModel.IsBusyText = TranslationResources.LoadRestaurant;
            }
            base.OnAppearing();

            ViewModel.LoadStoredCheckInInfoCommand.Execute(null);
            ViewModel.LoadGuestWarningCommand.Execute(null);

            // With the scanner open, the busy state stays until the dequeue finishes.
            if (!ViewModel.IsScannerOpen)
            {
                ViewModel.IsBusy = false;
            }

            try
            {
                await SimpleIoc.Default.GetInstance<IGuestRegistrationService>().TryDequeueNavigation();
            }
            catch (Exception e)
            {
                // A failed dequeue is only logged, and the busy state is still cleared below.
                LogService.Instance.LogDebug(e.Message, EnLogSource.Application);
            }

            ViewModel.IsBusy = false;
            ViewModel.IsBusyText = string.Empty;
            await PushPermissionService.PermissionCheck();
        }

        protected override void OnDisappearing()
        {
            // Uses the same key and subscriber as the subscription, so a hidden page stops getting
            // busy updates.
            MessagingCenter.Instance.Unsubscribe<GuestRegistrationBusyMessage>(this, "GuestRegistrationBusyMessage");
            base.OnDisappearing();
        }
    }
}
