/*
 * Shows the view model's PDF stream in a viewer each time the page appears, and closes that stream
 * when the header's back button is pressed.
 */
using System;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Core.Services.Exceptions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StationMenuPage : ContentPageBase<GuestStationViewModel>
    {
        public StationMenuPage()
        {
            InitializeComponent();
        }

        private async void Header_OnBackButtonClicked(object sender, EventArgs e)
        {
            // The stream is closed before the pop, so it stays closed even if PopAsync fails.
            ViewModel.PdfDocumentStream.Close();
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                // Errors are logged here because an async void handler has no caller to await it.
                ExceptionHandler.Log(ex, true);
            }
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Loading runs on every appearance, after the base call.
            PdfViewer.LoadDocument(ViewModel.PdfDocumentStream);
        }
    }
}
