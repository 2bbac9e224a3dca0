using System.Text;

namespace Bradelin.Mobile.Core.Services.I18n
{
    /// <summary>
    /// Helper to create appropriate encoding instances.
    /// </summary>
    public interface IEncodingService
    {
        /// <summary>
        /// Create an encoding for the given code page.
        /// </summary>
        Encoding GetEncoding( int codepage );

        /// <summary>
        /// Get ASCII encoding.
        /// </summary>
        Encoding GetAsciiEncoding();
    }
}
