using System;
using Bradelin.Mobile.Core.Services.Exceptions;
using Bradelin.Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core
{
    /// <summary>
    /// A page bound to a view model of type TViewModel. The view model is initialized once, when the
    /// page first appears with it.
    /// </summary>
    public class ContentPageBase<TViewModel> : ContentPage where TViewModel : ViewModelBase
    {
        private TViewModel _initializedViewModel;

        public TViewModel ViewModel => BindingContext as TViewModel;

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = ViewModel;
            if (viewModel == null || viewModel == _initializedViewModel)
                return;

            _initializedViewModel = viewModel;
            try
            {
                await viewModel.InitializeAsync();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }
    }
}
