/*
 * Per-station form settings for guest registration: for first name, last name, postal address,
 * phone and email, one flag says whether the field is shown and another says whether it must be
 * filled in, plus creation and modification audit fields.
 */
using System;

namespace Bradelin.Api.Models.DataTransfer
{
    public class Guest1StationSettingDto
    {
        public int StationId { get; set; }

        public bool IsFirstnameVisible { get; set; }

        public bool IsFirstnameRequired { get; set; }

        public bool IsLastnameVisible { get; set; }

        public bool IsLastnameRequired { get; set; }

        public bool IsPostAddressVisible { get; set; }

        public bool IsPostAddressRequired { get; set; }

        public bool IsPhoneNumberVisible { get; set; }

        public bool IsPhoneNumberRequired { get; set; }

        public bool IsEmailVisible { get; set; }

        public bool IsEmailRequired { get; set; }

        /// <summary>
        /// Notes has no required flag; NotesLabel supplies its caption instead.
        /// </summary>
        public bool IsNotesVisible { get; set; }

        public string NotesLabel { get; set; }

        #region common property's

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime ModifiedOn { get; set; }

        public byte[] RowVersion { get; set; }

        #endregion
    }
}
