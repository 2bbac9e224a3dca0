using Galnetro.Model;
using Galnetro.ViewModels;
using Bradelin.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galnetro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuestStationPage : ContentPageBase<GuestStationViewModel>
    {
	}
}
