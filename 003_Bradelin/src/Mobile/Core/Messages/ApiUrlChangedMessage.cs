namespace Bradelin.Mobile.Core.Messages
{
    /// <summary>
    /// Message sent when the Url to query for the OData source has changed.
    /// </summary>
    public class ApiUrlChangedMessage
    {
        /// <summary>
        /// New Url
        /// </summary>
        public string NewApiUrl { get; set; }

        /// <summary>
        /// Carries only the new URL. It is stored as given, without checks.
        /// </summary>
        public ApiUrlChangedMessage(string newApiUrl)
        {
            NewApiUrl = newApiUrl;
        }
    }
}
