// Stand-in for ZXing.Net.Mobile.Forms (ZXingScannerPage, ZXingScannerView, ZXingDefaultOverlay): the device's
// camera; the device calls ZXingScannerPage.Scan for "scan CODE" while the page is open.
using ZXing.Mobile;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : ContentView
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; }

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        // What the camera sees: a QR code with the given text.
        public void Scan(string code)
        {
            if (!IsScanning || !IsAnalyzing)
                return;
            var formats = Options?.PossibleFormats;
            if (formats != null && formats.Count > 0 && !formats.Contains(BarcodeFormat.QR_CODE))
                return;
            // The result carries no raw bytes and no result points, which a real ZXing decode
            // fills in from the camera image.
            OnScanResult?.Invoke(new Result(code, null, null, BarcodeFormat.QR_CODE));
        }
    }

    public class ZXingScannerPage : ContentPage
    {
        readonly ZXingScannerView scanner;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            scanner = new ZXingScannerView { Options = options };
            scanner.OnScanResult += result => OnScanResult?.Invoke(result);
            var grid = new Grid();
            grid.Children.Add(scanner);
            grid.Children.Add(customOverlay ?? new ZXingDefaultOverlay());
            Content = grid;
        }

        public event ZXingScannerView.ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get => scanner.IsScanning;
            set => scanner.IsScanning = value;
        }

        public bool IsAnalyzing
        {
            get => scanner.IsAnalyzing;
            set => scanner.IsAnalyzing = value;
        }

        public void Scan(string code) => scanner.Scan(code);

        // The camera runs while the page is shown.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        readonly Label topLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
        readonly Label bottomLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };

        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Children.Add(topLabel, 0, 0);
            Children.Add(bottomLabel, 0, 2);
        }

        public string TopText
        {
            get => topLabel.Text;
            set => topLabel.Text = value;
        }

        public string BottomText
        {
            get => bottomLabel.Text;
            set => bottomLabel.Text = value;
        }
    }
}
