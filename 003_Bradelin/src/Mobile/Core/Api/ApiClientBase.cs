/*
 * Base class for the API clients. Each request method builds a fresh ApiHttpClient through
 * CreateHttpClient, sends one GET, POST, PUT or DELETE, and disposes the client before returning.
 * Most of these methods turn the HTTP outcome into a ResultContract-derived object whose
 * StatusCode is set from the response status. A client takes the address, vendor key and access
 * token current at its creation, so a change to them only affects later requests. The three values
 * are first set in the constructor and are then updated by MessagingCenter messages, and a
 * successful PostAuthenticationAsync also replaces the token. Success bodies and error messages go
 * to the debug log with the client's headers, minus Authorization.
 */
using Galnetro.Core.i18n;
using Bradelin.Mobile.Core.Api.Communication;
using Bradelin.Mobile.Core.Api.Contracts;
using Bradelin.Mobile.Core.Api.Contracts.Base;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Messages;
using Bradelin.Mobile.Core.Services.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Bradelin.Mobile.Core.Api
{
    public abstract class ApiClientBase
    {
        /// <summary>
        /// Token handed to every client CreateHttpClient builds. It is replaced by
        /// NewAuthTokenMessage or by a successful PostAuthenticationAsync, and the constructor
        /// leaves it untouched when it gets null.
        /// </summary>
        protected string _accessToken;

        /// <summary>
        /// Vendor key passed to every new client and written into each debug log line. The setter
        /// logs only when the value actually changes.
        /// </summary>
        protected Guid VendorApiKey { 
            get => _vendorApiKey;
            set
            {
                if (_vendorApiKey == value)
                    return;
                _vendorApiKey = value;
                LogService.Instance.LogInfo($"Vendor Api Key changed to [{value}]", EnLogSource.System);
            }
        }

        /// <summary>
        /// Base address for clients built without an explicit one. Uri's == compares addresses by
        /// value, so setting an equal address again logs nothing.
        /// </summary>
        protected Uri HttpApiAddress
        {
            get => _httpApiAddress;
            set
            {
                if (_httpApiAddress == value)
                    return;
                _httpApiAddress = value;
                LogService.Instance.LogInfo($"Api address changed to [{value}]", EnLogSource.System);
            }
        }

        private Guid _vendorApiKey;
        private Uri _httpApiAddress;

        /// <summary>
        /// The address stays null unless apiUrl or a later message supplies it. IsDev and
        /// PostAuthenticationAsync read AbsoluteUri, so they need an address set first.
        /// </summary>
        public ApiClientBase(Guid vendorApiKey, string accessToken, Uri apiUrl = null)
        {
            VendorApiKey = vendorApiKey;
            if (accessToken != null)
                _accessToken = accessToken;
            AddAuthListener();
            if (apiUrl != null)
                HttpApiAddress = apiUrl;

            // MessagingCenter matches on the sender type and the message name, so the sender must
            // pass the message object itself as the sender and its type name as the message
            // string. A message carrying a null address is ignored.
            MessagingCenter.Subscribe<SetEnvironmentMessage>(this, nameof(SetEnvironmentMessage), (setEnvironmentMessage) =>
            {
                if (setEnvironmentMessage.HttpApiAddress != null)
                    HttpApiAddress = setEnvironmentMessage.HttpApiAddress;
            });
            // Unlike the address, the key is applied whatever value the message carries.
            MessagingCenter.Subscribe<SetVendorApiKeyMessage>(this, nameof(SetVendorApiKeyMessage), (setVendorApiKeyMessage) =>
            {
                VendorApiKey = setVendorApiKeyMessage.VendorApiKey;
            });
        }

        /// <summary>
        /// Registers the token and URL listeners on this instance. It is called once, from the
        /// constructor.
        /// </summary>
        private void AddAuthListener()
        {
            MessagingCenter.Subscribe<NewAuthTokenMessage>(this, nameof(NewAuthTokenMessage), (newAuthTokenMessage) =>
            {
                _accessToken = newAuthTokenMessage.AuthToken;
                LogService.Instance.LogInfo($"[{GetType()}] access token received", EnLogSource.System);
            });
            // new Uri throws inside this callback for a null or relative string, and the address
            // is then left unchanged.
            MessagingCenter.Subscribe<ApiUrlChangedMessage>(this, nameof(ApiUrlChangedMessage), (apiUrlChangedMessage) =>
            {
                LogService.Instance.LogInfo($"API URL changed " + apiUrlChangedMessage.NewApiUrl, EnLogSource.System);
                HttpApiAddress = new Uri(apiUrlChangedMessage.NewApiUrl);
            });
        }

        /// <summary>
        /// Appends each non-null segment as a path part: method "orders" with "5", null and "lines"
        /// gives "orders/5/lines". Segments are not escaped here; only spaces become %20 later.
        /// </summary>
        protected Task<GetResultContract<TEntity>> ExecuteGetActionAsync<TEntity>(string method, params string[] getParams) where TEntity : class
        {
            var url = method;
            if (getParams != null && getParams.Any())
            {
                foreach (var p in getParams)
                {
                    if (p != null)
                        url = $"{url}/{p}";
                }
            }
            // Resolves to the requestUrl overload, so no custom token is sent.
            return ExecuteGetActionAsync<TEntity>(url);
        }

        /// <summary>
        /// Turns every runtime property of param into an escaped query pair, in the order
        /// reflection returns them. For example, new { Id = 5, Name = "a b" } on "items" gives
        /// "items?Id=5&amp;Name=a%20b". Values use the invariant culture, and a null value yields
        /// an empty one such as Name=.
        /// </summary>
        protected Task<GetResultContract<TEntity>> ExecuteGetActionAsync<TEntity>(string method, object param) where TEntity : class
        {
            var url = method;
            if (param != null)
            {
                StringBuilder paramString = new StringBuilder();
                foreach (PropertyInfo prop in param.GetType().GetRuntimeProperties())
                {
                    if (paramString.Length > 0)
                        paramString.Append("&");
                    paramString.AppendFormat("{0}={1}", prop.Name, Uri.EscapeDataString(Convert.ToString(prop.GetValue(param), CultureInfo.InvariantCulture) ?? string.Empty));
                }
                url = $"{url}?{paramString}";
            }
            return ExecuteGetActionAsync<TEntity>(url);
        }

        /// <summary>
        /// Get request with the given url and return the response as GetResultContract
        /// </summary>
        protected async Task<GetResultContract<TEntity>> ExecuteGetActionAsync<TEntity>(string requestUrl, string customAuthToken = null) where TEntity : class
        {
            // A custom token replaces the Authorization header on this one client only, so
            // _accessToken is left as it was.
            var client = CreateHttpClient();
            if (!string.IsNullOrEmpty(customAuthToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", customAuthToken);
            // Only spaces are encoded: "items/a b" becomes "items/a%20b", and other reserved
            // characters pass through as given.
            requestUrl = requestUrl.Replace(" ", "%20");
            var response = await client.GetAsync(requestUrl);

            GetResultContract<TEntity> result = new GetResultContract<TEntity>();
            // There are three outcomes. A success body becomes Data. A 404 or 503 gets a localized
            // communication message built from the status number and name, such as 404 and
            // NotFound. Any other failure body is read as a whole GetResultContract, so the
            // server's Message or ModelState reaches the caller.
            if (response.IsSuccessStatusCode)
            {
                // Only success bodies are logged in full; the failure branches log the URL and the
                // resulting message.
                await Log(response.Content, client);
                result.Data = await response.Content.ReadAsAsync<TEntity>();
            }
            else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                result.StatusCode = response.StatusCode;
                result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode);
                Log($"API GET Exception: {requestUrl} exception: {result.ExceptionMessage}", client);
            }
            else
            {
                result = await response.Content.ReadAsAsync<GetResultContract<TEntity>>();
                // An empty error body falls back to the same communication message used for 404
                // and 503.
                if (result == null)
                {
                    result = new GetResultContract<TEntity>();
                    result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode);
                }
                Log($"API GET Exception: {requestUrl} exception: {result.Message}", client);
            }
            // Set last on every branch, so Success reflects the HTTP status even if
            // deserialization filled StatusCode from the body.
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Follows the GET flow above, with two differences: a success body is read as the whole
        /// OData contract rather than into Data, and a null result from any branch is replaced by
        /// an empty contract before the status is set.
        /// </summary>
        protected async Task<GetODataResultContract<TEntity>> ExecuteGetODataActionAsync<TEntity>(string requestUrl, string customAuthToken = null) where TEntity : class
        {
            var client = CreateHttpClient();
            if (!string.IsNullOrEmpty(customAuthToken))
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", customAuthToken);
            requestUrl = requestUrl.Replace(" ", "%20");
            var response = await client.GetAsync(requestUrl);

            GetODataResultContract<TEntity> result = new GetODataResultContract<TEntity>();
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                result = await response.Content.ReadAsAsync<GetODataResultContract<TEntity>>();
            }
            else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                result.StatusCode = response.StatusCode;
                result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int) response.StatusCode, response.StatusCode);
                Log($"API GET ODATA Exception: {requestUrl} exception: {result?.ExceptionMessage}", client);
            }
            else
            {
                result = await response.Content.ReadAsAsync<GetODataResultContract<TEntity>>();
                Log($"API GET ODATA Exception: {requestUrl} exception: {result?.Message}", client);
            }
            if (result == null)
            {
                result = new GetODataResultContract<TEntity>();
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }



        /// <summary>
        /// Posts a form-encoded password grant to the relative path Token under HttpApiAddress. A
        /// null password is sent as empty and the gesture flag as "1" or "0". On success the
        /// returned token becomes _accessToken, so every client created afterwards carries it.
        /// </summary>
        protected async Task<AuthenticationResultContract> PostAuthenticationAsync(string username, string password, bool isGestureLogin = false)
        {
            AuthenticationResultContract result;
            // Copies the current address through AbsoluteUri, so a null address fails here before
            // any request is sent.
            Uri apiAddress = new Uri(HttpApiAddress.AbsoluteUri);

            var client = CreateHttpClient(apiAddress);
            var content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("grant_type", "password"),
                new KeyValuePair<string, string>("username", username),
                new KeyValuePair<string, string>("password", password ?? string.Empty),
                new KeyValuePair<string, string>("gesture", isGestureLogin ? "1" : "0"),
            });

            var response = await client.PostAsync("Token", content);

            if (response.IsSuccessStatusCode)
            {
                result = await response.Content.ReadAsAsync<AuthenticationResultContract>();
                _accessToken = result.AccessToken;
            }
            else
            {
                result = await response.Content.ReadAsAsync<AuthenticationResultContract>();
                if (result == null)
                {
                    result = new AuthenticationResultContract();
                    result.Message = string.Format(CoreResources.Api_Error_Communication, (int) response.StatusCode, response.StatusCode);
                }
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();

            // Lets callers read ErrorDescription alone on failure. If the server left it empty, it
            // takes Message, which is ExceptionMessage, the ModelState text or the fallback text
            // set above.
            if (result.Success == false && string.IsNullOrEmpty(result.ErrorDescription))
                result.ErrorDescription = result.Message;
            return result;
        }

        /// <summary>
        /// Posts data as JSON to method, relative to HttpApiAddress, and maps the response the same
        /// way as the GET methods.
        /// </summary>
        protected async Task<TResult> ExecutePostActionAsync<TResult>(string method, object data) where TResult : ResultContract
        {
            TResult result = default(TResult);
            var client = CreateHttpClient();
            var response = await client.PostAsJsonAsync(method, data);
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                var message = await response.Content.ReadAsStringAsync();
                // A body of exactly [] or {} counts as an empty success and returns a fresh
                // TResult without deserializing.
                if (message == "[]" || message == "{}")
                {
                    result = Activator.CreateInstance<TResult>();
                    result.StatusCode = response.StatusCode;
                    client.Dispose();
                    return result;
                }
                result = await response.Content.ReadAsAsync<TResult>();
                // When the body deserializes to null, the response's Location header is still
                // handed to the caller.
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                    result.Location = response.Headers.Location;
                }
            }
            else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                result = Activator.CreateInstance<TResult>();
                result.StatusCode = response.StatusCode;
                result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode);
                Log($"API POST Exception: " + method + $" exception: {result?.ExceptionMessage}", client);
            }
            else
            {
                result = await response.Content.ReadAsAsync<TResult>();
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                }
                Log($"API POST Exception: " + method + $" exception: {result?.Message}", client);
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Returns the success body parsed as a boolean, so a body of true gives true. Any failure
        /// status gives false, and a success body that Boolean.Parse rejects throws
        /// FormatException.
        /// </summary>
        protected async Task<bool> ExecutePostWithResultActionAsync(string requestUrl, object dto)
        {
            bool result = false;
            // Passing HttpApiAddress builds the same client as the no-argument form.
            var client = CreateHttpClient(HttpApiAddress);
            var response = await client.PostAsJsonAsync(requestUrl, dto);
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                var message = await response.Content.ReadAsStringAsync();
                result = Convert.ToBoolean(message);
            }
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Generic form of the boolean POST above: a success body is deserialized into Data.
        /// </summary>
        protected async Task<PostResultContract<TResultData>> ExecutePostWithResultActionAsync<TResultData>(string requestUrl, object dto) where TResultData : class
        {
            PostResultContract<TResultData> result = null;
            var client = CreateHttpClient(HttpApiAddress);
            var response = await client.PostAsJsonAsync(requestUrl, dto);
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                result = new PostResultContract<TResultData> { Data = await response.Content.ReadAsAsync<TResultData>() };
            }
            else
            {
                // Error bodies are read as a plain ResultContract only to take their Message. A
                // body that cannot be parsed is logged and replaced by the status-based
                // communication message, so this branch never returns null.
                try
                {
                    var errorContract = await response.Content.ReadAsAsync<ResultContract>();
                    if (errorContract != null)
                    {
                        result = new PostResultContract<TResultData>{Message = errorContract.Message};
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.Log(e);
                    result = null;
                }
                if (result == null)
                {
                    result = new PostResultContract<TResultData>() { Message = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode) };
                }
                Log($"API POST with result Exception: " + requestUrl + $" exception: {result?.Message}", client);
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Same flow as the generic ExecutePostWithResultActionAsync above, but using PUT and
        /// PutResultContract.
        /// </summary>
        protected async Task<PutResultContract<TResultData>> ExecutePutWithResultActionAsync<TResultData>(string requestUrl, object dto) where TResultData : class
        {
            PutResultContract<TResultData> result = null;
            var client = CreateHttpClient(HttpApiAddress);
            var response = await client.PutAsJsonAsync(requestUrl, dto);
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                result = new PutResultContract<TResultData> { Data = await response.Content.ReadAsAsync<TResultData>() };
            }
            else
            {
                try
                {
                    var errorContract = await response.Content.ReadAsAsync<ResultContract>();
                    if (errorContract != null)
                    {
                        result = new PutResultContract<TResultData> { Message = errorContract.Message };
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.Log(e);
                    result = null;
                }
                if (result == null)
                {
                    result = new PutResultContract<TResultData>() { Message = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode) };
                }
                Log($"API PUT with result Exception: " + requestUrl + $" exception: {result?.Message}", client);
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// PUTs data to method/itemUrl, so "orders" and "5" give "orders/5". Unlike the POST path,
        /// this method does not log success bodies or 404/503 responses.
        /// </summary>
        protected async Task<TResult> ExecutePutActionAsync<TResult, TData>(string method, string itemUrl, TData data) where TResult : ResultContract where TData : class
        {
            TResult result = default(TResult);
            var client = CreateHttpClient();
            string requestUrl = $"{method}/{itemUrl}";
            var response = await client.PutAsJsonAsync(requestUrl, data);
            if (response.IsSuccessStatusCode)
            {
                result = await response.Content.ReadAsAsync<TResult>();
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                    result.Location = response.Headers.Location;
                }
            }
            else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                result = Activator.CreateInstance<TResult>();
                result.StatusCode = response.StatusCode;
                result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode);
            }
            else
            {
                result = await response.Content.ReadAsAsync<TResult>();
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                }
                Log($"API PUT Exception: " + method + $" exception: {result?.Message}", client);
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Sends an empty object as the body, which serializes as {}.
        /// </summary>
        protected async Task<TResult> ExecutePutActionAsync<TResult>(string method, string itemUrl) where TResult : ResultContract
        {
            return await ExecutePutActionAsync<TResult, object>(method, itemUrl, new object());
        }

        /// <summary>
        /// Logs the body whatever the status, and returns true only for 200 OK, so 201 or 204 give
        /// false.
        /// </summary>
        protected async Task<bool> ExecutePutActionAsync(string method, string itemUrl)
        {
            var client = CreateHttpClient();

            string requestUrl = $"{method}/{itemUrl}";
            var response = await client.PutAsJsonAsync(requestUrl, new object());
            await Log(response.Content, client);
            var statusCode = response.StatusCode;
            client.Dispose();
            return statusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Maps the DELETE response like ExecutePostActionAsync, but without the [] or {} shortcut.
        /// </summary>
        protected async Task<TResult> ExecuteDeleteActionAsync<TResult>(string requestUrl) where TResult : ResultContract
        {
            TResult result = default(TResult);
            var client = CreateHttpClient();
            // Prefixes api/ unless the path already starts with the text api, checked
            // case-sensitively: "orders/5" becomes "api/orders/5".
            if (!requestUrl.StartsWith("api"))
                requestUrl = "api/" + requestUrl;

            var response = await client.DeleteAsync(requestUrl);
            if (response.IsSuccessStatusCode)
            {
                await Log(response.Content, client);
                result = await response.Content.ReadAsAsync<TResult>();
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                    result.Location = response.Headers.Location;
                }
            }
            else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                result = Activator.CreateInstance<TResult>();
                result.StatusCode = response.StatusCode;
                result.ExceptionMessage = string.Format(CoreResources.Api_Error_Communication, (int)response.StatusCode, response.StatusCode);
            }
            else
            {
                result = await response.Content.ReadAsAsync<TResult>();
                if (result == null)
                {
                    result = Activator.CreateInstance<TResult>();
                }
                Log("API DELETE Exception: " + requestUrl + " " + Environment.NewLine + $"Message: {result?.Message}", client);
            }
            result.StatusCode = response.StatusCode;
            client.Dispose();
            return result;
        }

        /// <summary>
        /// Log a message
        /// </summary>
        private void Log(string message, HttpClient client)
        {
            // Writes a debug line with the message, the vendor key and the client's default
            // headers except Authorization, so the token is not written to the log. Any failure
            // while formatting or logging is caught, so logging cannot break a request.
            try
            {
                var headers = client == null
                    ? null
                    : string.Join(", ", client.DefaultRequestHeaders
                        .Where(h => !string.Equals(h.Key, "Authorization", StringComparison.OrdinalIgnoreCase))
                        .Select(h => $"{h.Key}: {string.Join(",", h.Value)}"));
                LogService.Instance.LogDebug($"{message} {Environment.NewLine}Header: {headers} {Environment.NewLine}ApiKey: {VendorApiKey}", EnLogSource.System);
            }
            catch (Exception e)
            {
                ExceptionHandler.Log(e);
            }
        }

        /// <summary>
        /// Logs the given http content
        /// </summary>
        private async Task Log(HttpContent content, ApiHttpClient client)
        {
            try
            {
                // Reads the whole body as text; errors are logged and swallowed, as in the string
                // overload.
                var message =await  content.ReadAsStringAsync();
                Log(message ?? "", client);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Log(ex);
            }
        }

        protected ApiHttpClient CreateHttpClient(Uri apiAddress = null)
        {
            // Every request method and PostAuthenticationAsync ends up here. When the device
            // reports no connectivity, this throws NoConnectionException before any request is
            // sent.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                throw new NoConnectionException();
            }
            ApiHttpClient client = null;
            // Falls back to HttpApiAddress. The token and vendor key are passed in now, so later
            // changes do not reach this client.
            if (apiAddress == null)
            {
                client = new ApiHttpClient(HttpApiAddress, _accessToken, VendorApiKey);
            }
            else
            {
                client = new ApiHttpClient(apiAddress, _accessToken, VendorApiKey);
            }
            return client;
        }

        /// <summary>
        /// True when the absolute address contains the lowercase text staging anywhere, including
        /// the host name.
        /// </summary>
        public bool IsDev()
        {
            return HttpApiAddress.AbsoluteUri.Contains("staging");
        }

        public Uri GetHttpApiAddress()
        {
            return HttpApiAddress;
        }

    }
}
