/*
 * Code-behind for a station page that routes menu, check-in and check-out taps to view-model
 * commands, opens a QR scanner for check-in and listens on MessagingCenter for the scanner's
 * closed message. The Guid returned by OpenScanner ties each close message to this page's own
 * request. _isScannerOpen keeps the subscription alive while the scanner page covers this one.
 */
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Services.QrCodeScannerService.Messages;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Services.Common;
using Syncfusion.SfMaps.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestStationPage : ContentPageBase<GuestStationViewModel>
    {
        /// <summary>
        /// Set before the scanner opens, so OnDisappearing, which fires when the scanner page
        /// shows, keeps the subscription.
        /// </summary>
        private bool _isScannerOpen = false;
        /// <summary>
        /// Id from the last OpenScanner call; close messages carrying another id are ignored.
        /// </summary>
        private Guid _scanRequestGuid;

        public GuestStationPage()
        {
            InitializeComponent();
            MessagingCenter.Subscribe<ScannerClosedMessage>(
                this, "ScannerClosedMessage", Scanner_OnClosed);
        }

        private async void MenuButton_OnTapped(object sender, EventArgs e)
        {
            // With no menu URL there is nothing to open, so a notice translated for this station
            // type is shown instead.
            if (string.IsNullOrEmpty(ViewModel.Model.Url1))
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>()
                    .ShowMessage(
                        Galnetro.I18n.StationTypeTranslationHelper
                            .GetStationTypeTranslation(
                                "NoMenuAvailable",
                                this.ViewModel.Model.StationTypeId),
                        string.Empty);
                return;
            }

            ViewModel.OpenMenuCommand.Execute(null);
        }

        private async void CheckInButton_OnClicked(object sender, EventArgs e)
        {
            // Busy stays set until a matching close message arrives or OnAppearing clears it.
            ViewModel.IsBusy = true;
            _isScannerOpen = true;
            _scanRequestGuid = 
                await Services.QrCodeScannerService.QrCodeScannerService.Instance.OpenScanner();
        }

        private void CheckOutButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.RestaurantCheckOutCommand.Execute(null);
        }

        private async void Scanner_OnClosed(ScannerClosedMessage message)
        {
            // Cleared for every message, even one for another request.
            _isScannerOpen = false;
            // A message for another request returns here and leaves IsBusy untouched.
            if (_scanRequestGuid != message.ScanRequestId)
            {
                return;
            }

            ViewModel.IsBusy = false;
            if (!string.IsNullOrEmpty(message.ErrorMessage))
            {
                await SimpleIoc.Default.GetInstance<ISofa1DialogService>()
                    .ShowMessage(
                        message.ErrorMessage,
                        I18n.TranslationResources.Error);
            }
        }

        private void ImageryLayer_RequestTileUri(object sender, TileUriArgs e)
        {
            // Fills the tile template in zoom, x, y order, so zoom 12, x 2200, y 1343 gives
            // 12/2200/1343.png.
            e.Uri = string.Format("https://tile.openstreetmap.de/{0}/{1}/{2}.png",
                e.ZoomLevel, e.X, e.Y);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnDisappearing unsubscribes when another page covers this one
            MessagingCenter.Unsubscribe<ScannerClosedMessage>(this, "ScannerClosedMessage");
            MessagingCenter.Subscribe<ScannerClosedMessage>(this, "ScannerClosedMessage", Scanner_OnClosed);
            ViewModel.IsBusy = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // While the scanner is open, its close message must still reach this page.
            if (!_isScannerOpen)
            {
                MessagingCenter
                    .Unsubscribe<ScannerClosedMessage>(
                        this,
                        "ScannerClosedMessage");
            }
        }
    }
}
