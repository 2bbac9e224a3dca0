/*
 * Runs QR scans through a lazily created singleton. OpenScanner secures camera permission, creates
 * a new request id and a scan helper, subscribes to the helper's finished and aborted events and
 * returns the id. Either event ends in a ScannerClosedMessage carrying that id through
 * MessagingCenter, after which ScanFinished unsubscribes and drops the helper. A finished scan
 * that has a code is passed to the guest registration service's CheckInAsync with a new
 * GuestStationPage.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Galnetro.Api;
using Galnetro.Core.i18n;
using Galnetro.Services.GuestRegistrationService;
using Galnetro.Services.QrCodeScannerService.Messages;
using Galnetro.Views;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Bradelin.Mobile.Core.UI.Helpers;
using Xamarin.Forms;
using Bradelin.Common;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;

namespace Galnetro.Services.QrCodeScannerService
{
    public class QrCodeScannerService
    {
        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully constructed object.
        /// </summary>
        private static volatile QrCodeScannerService _instance;
        private static readonly object SyncRoot = new();
        
        private QrCodeScanHelper _codeScanHelper;
        /// <summary>
        /// Id of the latest OpenScanner request. A later call overwrites it, so every message
        /// carries the most recent id.
        /// </summary>
        private Guid _scanRequestId;
        
        /// <summary>
        /// Double-checked creation: the outer check skips locking once the instance exists, and the
        /// ??= inside the lock stops two threads from both constructing it.
        /// </summary>
        public static QrCodeScannerService Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        _instance ??= new QrCodeScannerService();
                    }
                }

                return _instance;
            }
        }
        
        private QrCodeScannerService(){}

        /// <summary>
        /// Throws if camera permission is still not granted after asking. The two texts are passed
        /// on to the scan helper.
        /// </summary>
        public async Task<Guid> OpenScanner(string topText = "", string bottomText = "")
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);

                if (results[Permission.Camera] != PermissionStatus.Granted)
                    throw new Exception(CoreResources.MissingPermissionCamera);
            }

            // The new id is set before the helper opens, so both event handlers report this
            // request.
            _scanRequestId = Guid.NewGuid();
            
            _codeScanHelper = new QrCodeScanHelper(Application.Current.MainPage.Navigation);

            // Handlers are attached before OpenScanner is called, so a result raised during that
            // call is not missed.
            _codeScanHelper.ScannerAborted += ScanHelper_ScannerAborted;
            _codeScanHelper.ScannerFinished += ScanHelper_ScannerFinished;
            _codeScanHelper.OpenScanner(topText, bottomText);

            return _scanRequestId;
        }
        
        // Use this method to call the callback immediately without using the scanner.
        // It can be used for testing purposes.
        public void TestQrCode(string qrCode)
        {
            // Runs the finished handler directly with a made-up event. The helper may be null
            // here, which ScanFinished tolerates.
            ScanHelper_ScannerFinished(this, new ScannerFinishedEventArgs {ScannedCode = qrCode});
        }

        private void ScanHelper_ScannerAborted(object sender, EventArgs e)
        {
            // An abort sends an aborted message with no text and then detaches.
            MessagingCenter.Send(new ScannerClosedMessage(_scanRequestId)
            {
                IsAborted = true
            }, nameof(ScannerClosedMessage));

            ScanFinished();
        }

        /// <summary>
        /// Declared async void because it is an event handler. Failures from CheckInAsync are
        /// caught here and turned into an error message instead of reaching the event source.
        /// </summary>
        private async void ScanHelper_ScannerFinished(object sender, ScannerFinishedEventArgs e)
        {
            var message = new ScannerClosedMessage(_scanRequestId);

            try
            {
                // no QR code returned
                if (string.IsNullOrEmpty(e.ScannedCode))
                {
                    // the finally block sends it
                    message.IsAborted = true;
                    // Returning still runs the finally block, which sends the aborted message and
                    // detaches.
                    return;
                }

                // If the given code is valid, it will start the station view
                message.Message = I18n.TranslationResources.LoadRestaurant;

                // Awaits the whole check-in, including the station lookup and navigation, before
                // the closed message is sent.
                await SimpleIoc.Default.GetInstance<IGuestRegistrationService>().CheckInAsync(e.ScannedCode, new GuestStationPage());
            }
            catch(Exception ex)
            {
                // Any failure is reported to listeners as an unknown QR code type; the actual
                // exception goes only to the log.
                message.Message = string.Empty;
                message.IsAborted = true;
                message.ErrorMessage = I18n.TranslationResources.UnknownQrCodeType;
                LogService.Instance.LogError(ex);
            }
            finally
            {
                // Sent once per handled scan, whether the code was empty, checked in or failed.
                MessagingCenter.Send(message, nameof(ScannerClosedMessage));
                ScanFinished();
            }
        }

        /// <summary>
        /// Unsubscribes both handlers so the discarded helper no longer calls back. The null check
        /// makes a repeated call, or a call after TestQrCode with no open scanner, do nothing.
        /// </summary>
        private void ScanFinished()
        {
            if (_codeScanHelper == null)
                return;
            
            _codeScanHelper.ScannerFinished -= ScanHelper_ScannerFinished;
            _codeScanHelper.ScannerAborted -= ScanHelper_ScannerAborted;          
            _codeScanHelper = null;
        }       
    }
}
