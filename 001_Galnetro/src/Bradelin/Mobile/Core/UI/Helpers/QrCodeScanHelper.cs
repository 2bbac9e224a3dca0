/*
 * Runs one QR scan on the given navigation stack. OpenScanner pushes a ZXing scanner page that
 * looks only for QR codes, and the page's two events decide the outcome. A read code stops
 * analysis, pops the page on the main thread and raises ScannerFinished with its text. The page
 * disappearing any other way raises ScannerAborted instead. The two handlers share the _isClosed
 * flag to keep these outcomes apart.
 */
using System;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace Bradelin.Mobile.Core.UI.Helpers
{
    /// <summary>
    /// Opens the camera's QR code scanner page and reports the code it reads, or that it was closed
    /// without one.
    /// </summary>
    public class QrCodeScanHelper
    {
        private readonly INavigation _navigation;
        private ZXingScannerPage _scannerPage;
        /// <summary>
        /// Set as soon as the outcome is decided. The Disappearing handler reads it, so the pop
        /// that follows a successful scan is not also reported as an abort.
        /// </summary>
        private bool _isClosed;

        public event ScannerAbortedHandler ScannerAborted;
        public event ScannerFinishedHandler ScannerFinished;

        public QrCodeScanHelper(INavigation navigation)
        {
            _navigation = navigation;
        }

        public async void OpenScanner(string topText, string bottomText)
        {
            var options = new MobileBarcodeScanningOptions();
            options.PossibleFormats.Add(BarcodeFormat.QR_CODE);

            _scannerPage = new ZXingScannerPage(options, new ZXingDefaultOverlay { TopText = topText, BottomText = bottomText });
            _scannerPage.OnScanResult += ScannerPage_OnScanResult;
            _scannerPage.Disappearing += ScannerPage_Disappearing;

            await _navigation.PushAsync(_scannerPage);
        }

        private void ScannerPage_OnScanResult(Result result)
        {
            // Stops analysis so later camera frames raise no further results while the pop is
            // still pending.
            _scannerPage.IsAnalyzing = false;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Closed first, so the scanned code opens its page on top of the one below.
                _isClosed = true;
                await _navigation.PopAsync();
                ScannerFinished?.Invoke(this, new ScannerFinishedEventArgs { ScannedCode = result.Text });
            });
        }

        private void ScannerPage_Disappearing(object sender, EventArgs e)
        {
            _scannerPage.OnScanResult -= ScannerPage_OnScanResult;
            _scannerPage.Disappearing -= ScannerPage_Disappearing;

            if (!_isClosed)
            {
                _isClosed = true;
                ScannerAborted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
