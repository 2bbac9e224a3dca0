/*
 * Result of ParseQrCode: detected type, raw input, station, table and hash.
 */
using System;
using Bradelin.Common.Enums;

namespace Bradelin.Common.Models
{
    public class QrCode
    {
        public EnQrCodeType CodeType { get; set; }
        public string CodeValue { get; set; }
        public Guid? StationId { get; set; }
        public int? TableId { get; set; }
        public string Hash { get; set; }
    }
}
