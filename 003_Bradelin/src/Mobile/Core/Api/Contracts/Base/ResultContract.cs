/*
 * Common result shape holding the HTTP status, optional exception text, server ModelState and
 * Location. Success and Message are derived from these.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace Bradelin.Mobile.Core.Api.Contracts.Base
{
    public class ResultContract
    {
        private string _message;

        public string Message
        {
            // Prefers ExceptionMessage, then the ModelState text, then the value last set when
            // ModelState is empty. A set value can therefore be hidden.
            get
            {
                if (!string.IsNullOrEmpty(ExceptionMessage))
                    return ExceptionMessage;
                else
                    return ModelStateToString();
            }
            set { _message = value; }
        }

        public string ExceptionMessage { get; set; }
        public Dictionary<string, string[]> ModelState { get; set; }
        public Uri Location { get; set; }
        public HttpStatusCode StatusCode { get; set; }

        public bool Success
        {
            // Only 200 and 204 count as success; 201 or any other 2xx gives false.
            get => StatusCode == HttpStatusCode.OK || StatusCode == HttpStatusCode.NoContent;
        }

        public string ModelStateToString()
        {
            // Each array entry becomes one line and the keys are dropped, so {Email: [Required,
            // Invalid]} gives two lines.
            if (ModelState == null || ModelState.Any() == false)
                return _message;
            StringBuilder builder = new StringBuilder();
            foreach (var keyValue in ModelState)
            {
                foreach (var message in keyValue.Value)
                {
                    builder.AppendLine(message);
                }
            }
            return builder.ToString();
        }
    }
}
