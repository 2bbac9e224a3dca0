/*
 * Looks up a translation that can vary by station type, falling back to the plain key.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using Galnetro.Core.i18n;
using Bradelin.Common.Enums;

namespace Galnetro.I18n
{
    internal class StationTypeTranslationHelper
    {
        public static string GetStationTypeTranslation(string resourceKey, EnStationType stationType)
        {
            var result = string.Empty;
            
            // first try getting a translation for the station with given type
            try
            {
                // The D format writes the enum's numeric value, so key "Foo" with a type whose
                // value is 2 looks up "Foo_2".
                var stationTypeResourceKey = $"{resourceKey}_{stationType:D}";
                var stationTypeTranslation = TranslationResources.ResourceManager.GetString(stationTypeResourceKey);

                // A missing or empty type-specific entry falls back to the generic key, and so
                // does an exception from the first lookup. If the generic key is missing too,
                // GetString returns null.
                if (!string.IsNullOrEmpty(stationTypeTranslation))
                    result = stationTypeTranslation;
                else
                    result = TranslationResources.ResourceManager.GetString(resourceKey);
            }
            catch (Exception)
            {
                result = TranslationResources.ResourceManager.GetString(resourceKey);
            }

            return result;
        }
    }
}
