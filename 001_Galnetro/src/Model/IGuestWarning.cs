/*
 * One guest warning: station, registration, hash, start and end times and a new flag, all
 * settable.
 */
using System;

namespace Galnetro.Model
{
    public interface IGuestWarning
    {
        int StationId { get; set; }

        string Hash { get; set; }

        Guid RegistrationId { get; set; }

        string StationName { get; set; }

        DateTime WarningStart { get; set; }

        DateTime WarningEnd { get; set; }

        bool IsNew { get; set; }
    }
}
