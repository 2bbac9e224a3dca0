/*
 * Checks what SofaFunctions.ParseQrCode returns for guest links and plain text, with one theory
 * whose cases each give the expected code type, station, table and hash.
 */
using System;
using Bradelin.Common;
using Bradelin.Common.Enums;
using Xunit;

namespace Galnetro.Tests
{
    public class QrCodeTests
    {
        [Theory]
        [InlineData("http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80&tid=3", EnQrCodeType.Sofa1GuestRegistration, "5b0f6c1e-2a47-4d8e-9c3b-7e1a2f4d6c80", 3, null)]
        [InlineData("http://127.0.0.1:5080/guest?scope=Sofa1GuestRegistration&sid=c4a19e5d-3f28-47b6-a0d1-6e8b2c5f7a13", EnQrCodeType.Sofa1GuestRegistration, "c4a19e5d-3f28-47b6-a0d1-6e8b2c5f7a13", null, null)]
        [InlineData("http://127.0.0.1:5080/guest?hash=Hk7Rq2Zt9WmX", EnQrCodeType.Sofa1GuestRegistrationV2, null, null, "Hk7Rq2Zt9WmX")]
        [InlineData("Table 7", EnQrCodeType.Unknown, null, null, null)]
        public void ParseQrCode_ReadsTypeStationTableAndHash(string code, EnQrCodeType type, string stationId, int? tableId, string hash)
        {
            // Text that is not a link is expected to throw ArgumentOutOfRangeException rather than
            // come back with the Unknown type, so the Unknown cases stop here.
            if (type == EnQrCodeType.Unknown)
            {
                Assert.Throws<ArgumentOutOfRangeException>(() => SofaFunctions.ParseQrCode(code));
                return;
            }

            var result = SofaFunctions.ParseQrCode(code);
            // Comparing tuples checks all four values in one assert; a null station string stays
            // null, so the hash-only case expects no station and no table.
            Assert.Equal((type, stationId == null ? (Guid?)null : Guid.Parse(stationId), tableId, hash),
                (result.CodeType, result.StationId, result.TableId, result.Hash));
        }
    }
}
