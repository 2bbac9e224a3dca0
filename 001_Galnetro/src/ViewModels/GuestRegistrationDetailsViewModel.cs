/*
 * Binds a guest's registration form to a GuestRegistrationDetails model and saves or clears it on
 * request. Each text and flag property writes straight through to the model, raising a changing
 * notification before the write and a changed one after, and skipping both when the value is
 * equal. NumberOfGuests is kept only in this view model and starts at 1. The
 * StoreRegistrationDetails command can always run, and the RememberDetails flag on the model
 * decides whether it saves the model or deletes any stored details.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Galnetro.Model;
using Galnetro.Storage;
using Bradelin.Mobile.Core.ViewModels;
using Xamarin.Forms;

namespace Galnetro.ViewModels
{
	public class GuestRegistrationDetailsViewModel : ViewModelBase<GuestRegistrationDetails>
	{
		private int _numberOfGuests;
		public int NumberOfGuests
		{
			get => _numberOfGuests;
			set => SetProperty(ref _numberOfGuests, value);
		}

		public string GuestName
		{
			get => Model.GuestName;
			set
			{
				if (Model.GuestName == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestName = value;
				OnPropertyChanged();
			}
		}

		public string GuestPhone
		{
			get => Model.GuestPhone;
			set
			{
				if (Model.GuestPhone == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestPhone = value;
				OnPropertyChanged();
			}
		}

		public string GuestAddress
		{
			get => Model.GuestAddress;
			set
			{
				if (Model.GuestAddress == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestAddress = value;
				OnPropertyChanged();
			}
		}

		public string GuestEmail
		{
			get => Model.GuestEmail;
			set
			{
				if (Model.GuestEmail == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestEmail = value;
				OnPropertyChanged();
			}
		}

		public string GuestLastName
		{
			get => Model.GuestLastName;
			set
			{
				if (Model.GuestLastName == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestLastName = value;
				OnPropertyChanged();
			}
		}

		public string GuestNotes
		{
			get => Model.GuestNotes;
			set
			{
				if (Model.GuestNotes == value)
					return;
                            
				OnPropertyChanging();
				Model.GuestNotes = value;
				OnPropertyChanged();
			}
		}

		public bool RememberDetails
		{
			get => Model.RememberDetails;
			set
			{
				if (Model.RememberDetails == value)
					return;
                            
				OnPropertyChanging();
				Model.RememberDetails = value;
				OnPropertyChanged();
			}
		}

		public ICommand StoreRegistrationDetails { get; }

		public GuestRegistrationDetailsViewModel(GuestRegistrationDetails model) : base(model)
		{
			// Set through the property, so the starting count of 1 goes through SetProperty like
			// any later edit.
			NumberOfGuests = 1;
			StoreRegistrationDetails = RegisterAsyncCommand(ExecuteStoreRegistrationDetails, () => true);
		}

		/// <summary>
		/// Reads Model.RememberDetails when the command runs, so the last value written by the
		/// RememberDetails setter picks the branch: false deletes the stored details through the
		/// shared Guest1Database instance and returns without saving, and true saves the current
		/// Model.
		/// </summary>
		private async Task ExecuteStoreRegistrationDetails()
		{
			if (!Model.RememberDetails)
			{
				await Guest1Database.Instance.DeleteGuestRegistrationDetailsAsync();
				return;
			}
			
			await Guest1Database.Instance.SaveGuestRegistrationDetailsAsync(Model);
		}
	}
}
