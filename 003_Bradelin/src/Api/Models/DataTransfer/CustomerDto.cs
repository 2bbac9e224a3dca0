/*
 * Customer record for the API, adding to the SimpleCustomerDto identity fields the salutation and
 * title ids, phone, email and web contacts, notes, modification audit, a status byte and a
 * row-version byte array. A second group adds an optional station id, an external id, social
 * profile names or links and four page links (about, imprint, privacy, contact). Every property is
 * a plain auto-property, so no value is checked or derived here.
 */
using System;

namespace Bradelin.Api.Models.DataTransfer
{
    public class CustomerDto : SimpleCustomerDto
    {
        
        #region base/common property's 

        public int? SalutationId { get; set; }

        public int? TitleId { get; set; }

        public string TelCompany { get; set; }

        public string TelPrivate { get; set; }

        public string TelMobile { get; set; }

        public string TelFax { get; set; }

        public string Website { get; set; }

        public string EmailCompany { get; set; }

        public string EmailPrivate { get; set; }

        public string Notes { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime ModifiedOn { get; set; }

        public byte Status { get; set; }

        public byte[] RowVersion { get; set; }

        #endregion

        #region Bradelin.Guest

        
        public int? StationId { get; set; }

        public string ExternalId { get; set; }

 
        public string Facebook { get; set; }

       
        public string Twitter { get; set; }

        public string LinkedIn { get; set; }

        
        public string Instagram { get; set; }

        
        public string Xing { get; set; }

        public string LinkAbout { get; set; }

        
        public string LinkImprint { get; set; }

        
        public string LinkPrivacyPolicy { get; set; }

       
        public string LinkContact { get; set; }
        #endregion
    }
}
