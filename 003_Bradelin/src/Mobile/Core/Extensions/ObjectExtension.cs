using System.Reflection;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Extensions
{
    public static class ObjectExtension
    {
        /// <summary>
        /// Returns true if object has a property whose <see cref="MemberInfo.Name" /> is <paramref name="propertyName" />
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static bool HasProperty(this object obj, string propertyName)
        {
            // Matches public properties by exact, case-sensitive name; a null obj throws from
            // GetType.
            return obj.GetType().GetProperty(propertyName) != null;
        }
    }
}
