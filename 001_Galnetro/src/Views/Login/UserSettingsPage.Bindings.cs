/*
 * Whenever the BindingContext changes, the page's entries, return keys, logout tap and busy state
 * are bound again to paths under UserInfoViewModel, except the logout command.
 */
using Galnetro.I18n;
using Galnetro.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galnetro.Storage;
using Bradelin.Mobile.Modules.Login.ViewModels;

namespace Galnetro.Views.Login
{
	public partial class UserSettingsPage : ContentPage
	{
		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Two-way bindings write typed text back into UserInfoViewModel, and the return key on
			// the last entry of each group runs that group's command.
			EntryFirstname.SetBinding(Entry.TextProperty, "UserInfoViewModel.Firstname", BindingMode.TwoWay);
			EntryLastname.SetBinding(Entry.TextProperty, "UserInfoViewModel.Lastname", BindingMode.TwoWay);
			EntryPhone.SetBinding(Entry.TextProperty, "UserInfoViewModel.Phone", BindingMode.TwoWay);
			EntryPhone.SetBinding(Entry.ReturnCommandProperty, "UserInfoViewModel.UpdateUserInfoCommand");

			EntryOldPassword.SetBinding(Entry.TextProperty, "UserInfoViewModel.OldPassword", BindingMode.TwoWay);
			EntryNewPassword.SetBinding(Entry.TextProperty, "UserInfoViewModel.NewPassword", BindingMode.TwoWay);
			EntryNewPasswordConfirm.SetBinding(Entry.TextProperty, "UserInfoViewModel.ConfirmNewPassword", BindingMode.TwoWay);
			EntryNewPasswordConfirm.SetBinding(Entry.ReturnCommandProperty, "UserInfoViewModel.ChangePasswordCommand");

			// This override can run on every context change, so the tap recognizer is added only
			// once to keep recognizers from stacking on LogoutButton.
			if (LogoutButton.GestureRecognizers.Count == 0)
			{
				var logoutTap = new TapGestureRecognizer();
				logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(UserSettingsViewModel.LogoutCommand));
				LogoutButton.GestureRecognizers.Add(logoutTap);
			}

			// The page's IsBusy follows UserInfoViewModel.IsBusy, the same flag that the busy
			// indicator overlay reads.
			this.SetBinding(IsBusyProperty, "UserInfoViewModel.IsBusy");
		}
	}
}
