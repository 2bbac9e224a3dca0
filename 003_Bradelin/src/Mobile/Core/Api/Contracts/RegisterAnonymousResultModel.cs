/*
 * Result contract that adds a UserId read from the JSON field of the same name.
 */
using Newtonsoft.Json;
using Bradelin.Mobile.Core.Api.Contracts.Base;

namespace Bradelin.Mobile.Core.Api.Contracts
{
    public class RegisterAnonymousResultModel : ResultContract
    {
        [JsonProperty("UserId")]
        public string UserId { get; set; }
    }
}
