/*
 * Maps a token endpoint's JSON reply, success or error, onto properties, alongside the inherited
 * status and message fields.
 */
using Newtonsoft.Json;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using System;

namespace Bradelin.Mobile.Core.Api.Contracts
{
    public class AuthenticationResultContract : ResultContract
    {
        [JsonProperty(".expires")]
        public DateTime ExpiresOn { get; set; }
        [JsonProperty(".issued")]
        public DateTime IssuedOn { get; set; }
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        [JsonProperty("userName")]
        public string UserName { get; set; }
        [JsonProperty("error")]
        public string Error { get; set; }
        /// <summary>
        /// PostAuthenticationAsync fills this from Message on failure when the server sent none.
        /// </summary>
        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }
    }
}
