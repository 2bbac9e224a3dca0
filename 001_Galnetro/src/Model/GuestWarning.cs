/*
 * A warning about one station for one guest registration, running from WarningStart to WarningEnd,
 * exposed through IGuestWarning.
 */
using System;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using SQLite;
using Bradelin.Mobile.Core.Storage;

namespace Galnetro.Model
{
    public class GuestWarning: IGuestWarning
    {
        public int StationId { get; set; }
        public string Hash { get; set; }
        public Guid RegistrationId { get; set; }

        public string StationName { get; set; }
        public DateTime WarningStart { get; set; }
        public DateTime WarningEnd { get; set; }
        public bool IsNew { get; set; }

        /// <summary>
        /// Every instance starts with IsNew true, and it stays true until something sets it false.
        /// </summary>
        public GuestWarning()
        {
            IsNew = true;
        }
    }
}
