/*
 * Result sent when a scan session ends, tagged with the request id that OpenScanner returned so
 * listeners can match it to their request.
 */
using System;

namespace Galnetro.Services.QrCodeScannerService.Messages
{
    public class ScannerClosedMessage
    {
        public Guid ScanRequestId { get; }
        public bool IsAborted { get; set; }
        public string Message { get; set; }
        public string ErrorMessage { get; set; }

        public ScannerClosedMessage(Guid scanRequestId)
        {
            ScanRequestId = scanRequestId;
        }
    }
}
