using System;
using System.Collections.Generic;
using System.Linq;

namespace Bradelin.Mobile.Core.Extensions
{
    public static class Linq
    {
        /// <summary>
        ///     Determines the average value in a sequence or returns the default value for the collection type if the sequence is empty.
        /// </summary>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static double AverageOrDefault(this IEnumerable<double> enumerable)
        {
            // DefaultIfEmpty adds a single 0 to an empty sequence, so an empty input averages to 0
            // instead of throwing.
            return enumerable.DefaultIfEmpty().Average();
        }

        /// <summary>
        ///     Determines the average value in a sequence or returns the default value for the collection type if the sequence is empty.
        /// </summary>
        /// <param name="enumerable"></param>
        /// <param name="selector"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static double AverageOrDefault<T>(this IEnumerable<T> enumerable, Func<T, double> selector)
        {
            // Same zero fallback; the selector runs only for existing items, and a null sequence
            // still throws.
            return enumerable.Select(selector).DefaultIfEmpty().Average();
        }
    }
}
