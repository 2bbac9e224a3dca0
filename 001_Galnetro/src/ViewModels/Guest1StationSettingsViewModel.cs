/*
 * Exposes a guest station's form settings to the UI by wrapping a Guest1StationSettingDto. Each
 * per-field visibility and required flag reads and writes the model directly. Each field gets a
 * placeholder built from a translated label, with RequiredAppendix added when that field is
 * required. The constructor fills in a default notes label before any binding reads it. Notes work
 * differently from the other fields: their required flag lives only in this view model, and a
 * change to it or to the label also announces NotesPlaceholder.
 */
using Bradelin.Api.Models.DataTransfer;
using Bradelin.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Galnetro;
using Galnetro.I18n;
using Galnetro.Model;
using Galnetro.Storage;

using static Galnetro.I18n.TranslationResources;

namespace Galnetro.ViewModels
{
	public class Guest1StationSettingsViewModel : ViewModelBase<Guest1StationSettingDto>
	{
		private bool _isNotesRequired;

		/// <summary>
		/// Changes the passed DTO in place: a null or empty NotesLabel becomes NotesLabelDefault,
		/// so anyone else holding the same model sees the new label too.
		/// </summary>
		public Guest1StationSettingsViewModel(Guest1StationSettingDto model) : base(model)
		{
			if (string.IsNullOrEmpty(model.NotesLabel))
			{
				model.NotesLabel = NotesLabelDefault;
			}
		}

		#region Properties

		public bool IsFirstnameRequired
		{
			get => Model.IsFirstnameRequired;
			set
			{
				// Returning early on an equal value stops bindings from getting a change
				// notification when nothing changed; the other flag setters below work the same
				// way.
				if (Model.IsFirstnameRequired == value)
					return;

				Model.IsFirstnameRequired = value;

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Built on every read from the translated GuestFirstName text: when the field is required
		/// it is that text followed by RequiredAppendix, otherwise the text alone.
		/// </summary>
		public string FirstNamePlaceholder => $"{GuestFirstName}{(IsFirstnameRequired ? RequiredAppendix : string.Empty)}";

		public bool IsFirstnameVisible
		{
			get => Model.IsFirstnameVisible;
			set
			{
				if (Model.IsFirstnameVisible == value)
					return;

				Model.IsFirstnameVisible = value;

				OnPropertyChanged();
			}
		}

		public bool IsLastnameRequired
		{
			get => Model.IsLastnameRequired;
			set
			{
				if (Model.IsLastnameRequired == value)
					return;

				Model.IsLastnameRequired = value;

				OnPropertyChanged();
			}
		}

		public string LastNamePlaceholder => $"{GuestLastName}{(IsLastnameRequired ? RequiredAppendix : string.Empty)}";

		public bool IsLastnameVisible
		{
			get => Model.IsLastnameVisible;
			set
			{
				if (Model.IsLastnameVisible == value)
					return;

				Model.IsLastnameVisible = value;

				OnPropertyChanged();
			}
		}

		public bool IsPostAddressRequired
		{
			get => Model.IsPostAddressRequired;
			set
			{
				if (Model.IsPostAddressRequired == value)
					return;

				Model.IsPostAddressRequired = value;

				OnPropertyChanged();
			}
		}
		
		public string PostAddressPlaceholder => $"{GuestPostAddress}{(IsPostAddressRequired ? RequiredAppendix : string.Empty)}";

		public bool IsPostAddressVisible
		{
			get => Model.IsPostAddressVisible;
			set
			{
				if (Model.IsPostAddressVisible == value)
					return;

				Model.IsPostAddressVisible = value;

				OnPropertyChanged();
			}
		}

		public bool IsPhoneNumberRequired
		{
			get => Model.IsPhoneNumberRequired;
			set
			{
				if (Model.IsPhoneNumberRequired == value)
					return;

				Model.IsPhoneNumberRequired = value;

				OnPropertyChanged();
			}
		}

		public string PhoneNumberPlaceholder => $"{GuestPhone}{(IsPhoneNumberRequired ? RequiredAppendix : string.Empty)}";

		public bool IsPhoneNumberVisible
		{
			get => Model.IsPhoneNumberVisible;
			set
			{
				if (Model.IsPhoneNumberVisible == value)
					return;

				Model.IsPhoneNumberVisible = value;

				OnPropertyChanged();
			}
		}

		public bool IsEmailRequired
		{
			get => Model.IsEmailRequired;
			set
			{
				if (Model.IsEmailRequired == value)
					return;

				Model.IsEmailRequired = value;

				OnPropertyChanged();
			}
		}

		public string EmailPlaceholder => $"{GuestEmail}{(IsEmailRequired ? RequiredAppendix : string.Empty)}";

		public bool IsEmailVisible
		{
			get => Model.IsEmailVisible;
			set
			{
				if (Model.IsEmailVisible == value)
					return;

				Model.IsEmailVisible = value;

				OnPropertyChanged();
			}
		}

		public bool IsNotesVisible
		{
			get => Model.IsNotesVisible;
			set
			{
				if (Model.IsNotesVisible == value)
					return;

				Model.IsNotesVisible = value;

				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Built from NotesLabel, which may be user-set or the constructor default, rather than
		/// from a fixed resource; that is why IsNotesRequired and NotesLabel both raise a change
		/// for this property.
		/// </summary>
		public string NotesPlaceholder => $"{NotesLabel}{(IsNotesRequired ? RequiredAppendix : string.Empty)}";

		public bool IsNotesRequired
		{
			// Backed by a private field rather than the DTO, so this value is never written into
			// Model.
			get => _isNotesRequired;
			set
			{
				SetProperty(ref _isNotesRequired, value);
				// Raised on every set, even when SetProperty found an equal value.
				OnPropertyChanged(nameof(NotesPlaceholder));
			}
		}

		public string NotesLabel
		{
			get => Model.NotesLabel;
			set
			{
				if (Model.NotesLabel == value)
					return;

				Model.NotesLabel = value;

				OnPropertyChanged();
				OnPropertyChanged(nameof(NotesPlaceholder));
			}
		}

		#endregion
	}
}
