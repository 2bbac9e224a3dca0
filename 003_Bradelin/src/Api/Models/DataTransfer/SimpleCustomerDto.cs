using System;

namespace Bradelin.Api.Models.DataTransfer
{
    public class SimpleCustomerDto
    {
        public int CustomerId { get; set; }

        /// <summary>
        /// If this is a person, a combination of Firstname and Lastname. If empty Lastname will be used.
        /// An dummy entry in special cases only.
        /// </summary>
        public string CompanyName { get; set; }

        public string Fistname { get; set; }

        public string Lastname { get; set; }

        public string CreatedBy { get; set; }

        public DateTime CreatedOn { get; set; }

        public bool IsDoubleOptIn { get; set; }

        public DateTime? DoubleOptInOn { get; set; }
    }
}
