/*
 * Profile and permission data about the signed-in user: identity and contact fields, login
 * provider, flags for anonymous, admin and beta-tester users, counts of vendors, enterprises and
 * stations without enterprise, and role and permission lists.
 */
using System;
using System.Collections.Generic;

namespace Bradelin.Api.Models.DataTransfer
{
    public class UserInfoDto
    {
        public Guid UserId { get; set; }

        /// <summary>
        /// Marked obsolete; its message points to ManagedStations.
        /// </summary>
        [Obsolete("Use the new ManagedStations property.")]
        public bool IsManager { get; set; }

        public string Email { get; set; }

        public string Firstname { get; set; }

        public string Lastname { get; set; }

        public string Phone { get; set; }

        public bool HasRegistered { get; set; }

        public string LoginProvider { get; set; }
        /// <summary>
        /// detail: StationId -> StationName
        /// </summary>
        [Obsolete]
        public Dictionary<int, string> Stations { get; set; }

        /// <summary>
        /// Is user AnonymousLogin
        /// </summary>
        public bool IsAnonymous { get; set; }

        /// <summary>
        /// Is user SofaAdmin
        /// </summary>
        public bool IsSofaAdmin { get; set; }

        public bool IsBetaTester { get; set; }

        public int VendorCount { get; set; }

        public int? InfoPageComposerViewId { get; set; }

        public int EnterpriseCount { get; set; }

        public int StationsWithoutEnterpriseCount { get; set; }

        public int? SingleManagedStationId { get; set; }

        /// <summary>
        /// Marked obsolete in favour of the VendorCount, EnterpriseCount and
        /// StationsWithoutEnterpriseCount counters.
        /// </summary>
        [Obsolete("Use counters instead.")]
        public List<int> ManagedStations { get; set; } = new List<int>();

        /// <summary>
        /// UserRoles, UserSettings and UserPermissions are created on construction, so they start
        /// non-null.
        /// </summary>
        public List<string> UserRoles { get;  set; } = new List<string>();

        public string ProfileImageUrl { get; set; }

        public bool IsPasswordChangeSupported { get; set; }

        public UserSettingDto UserSettings { get;  set; } = new UserSettingDto();

        public List<int> UserPermissions { get; set; } = new List<int>();
    }
}
