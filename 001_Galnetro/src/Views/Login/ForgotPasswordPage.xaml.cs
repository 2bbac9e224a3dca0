/*
 * Code-behind for the forgot-password page, typed to ForgotPasswordViewModel through its generic
 * base; it only loads its compiled XAML layout.
 */
using Bradelin.Mobile.Core;
using Bradelin.Mobile.Modules.Login.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPageBase<ForgotPasswordViewModel>
    {
        public ForgotPasswordPage()
        {
            // Builds the XAML-declared controls, so named elements stay null until this call has
            // run.
            InitializeComponent();
        }
    }
}
