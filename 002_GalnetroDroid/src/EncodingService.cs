using System.Text;
using Bradelin.Mobile.Core.Services.I18n;

namespace Galnetro.Droid
{
    public class EncodingService : IEncodingService
    {
        static EncodingService()
        {
            // Code pages beyond the Unicode ones come from the code pages provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        public Encoding GetEncoding(int codepage)
        {
            return Encoding.GetEncoding(codepage);
        }

        public Encoding GetAsciiEncoding()
        {
            return Encoding.ASCII;
        }
    }
}
