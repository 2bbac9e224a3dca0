// Stand-in for ZXing.Net.Mobile's ZXing.Mobile.MobileBarcodeScanningOptions: the formats the scanner accepts.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
