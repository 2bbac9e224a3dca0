/*
 * Turns scanned QR text into a QrCode. Only input starting with "http" (any case) is examined: its
 * query string is split into name=value pairs and the scope, sid, tid and hash names fill the
 * result. Any other input, or a URL that sets no type, ends in ArgumentOutOfRangeException.
 */
using System;
 
using Bradelin.Common.Enums;
using Bradelin.Common.Models;

namespace Bradelin.Common
{
    public static class SofaFunctions
    {
        public static QrCode ParseQrCode(string qrCode)
        {
            var qrCodeResult = new QrCode() { CodeType = EnQrCodeType.Unknown, CodeValue = qrCode };

            if (qrCode.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
            {
                var uri = new Uri(qrCode);
                
                // Uri.Query includes the leading '?', which Substring(1) removes; a URL with no
                // query gives an empty string here.
                var queryParameters = uri.Query.Substring(1).Split('&');

                foreach (var item in queryParameters)
                {
                    var nameAndValue = item.Split('=');
                    var name = nameAndValue[0];
                    // A parameter with no '=' gets an empty value.
                    var value = nameAndValue.Length > 1 ? nameAndValue[1] : string.Empty;

                    if (name.Equals("scope", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Enum.Parse is case-sensitive here, so "scope=Station" sets Station,
                        // while a name not in EnQrCodeType throws.
                        qrCodeResult.CodeType = (EnQrCodeType) Enum.Parse(typeof(EnQrCodeType), value);
                        continue;
                    }

                    if (name.Equals("sid", StringComparison.CurrentCultureIgnoreCase))
                    {
                        qrCodeResult.StationId = Guid.Parse(value);
                        continue;
                    }

                    if (name.Equals("tid", StringComparison.CurrentCultureIgnoreCase))
                    {
                        qrCodeResult.TableId = int.Parse(value);
                        continue;
                    }

                    if (name.Equals("hash", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A hash returns at once and overrides any scope: for
                        // "?sid=<guid>&hash=abc&scope=Vendor" the result is
                        // Sofa1GuestRegistrationV2 with Hash "abc", StationId set, and scope never
                        // read.
                        qrCodeResult.CodeType = EnQrCodeType.Sofa1GuestRegistrationV2;
                        qrCodeResult.Hash = value;
                        return qrCodeResult;
                    }
                }
            }
          

            // Reached for non-http input, for "scope=Unknown", or when no scope or hash parameter
            // appears.
            if (qrCodeResult.CodeType == EnQrCodeType.Unknown) throw new ArgumentOutOfRangeException(nameof(qrCode));

            return qrCodeResult;

        }
    }
}
