/*
 * Wraps HttpClient so that API calls go to one base address with preset headers and are written to
 * the debug log before sending. The constructor sets the base address, a JSON Accept header, an
 * optional vendor key header, an optional bearer token and, when a localization service is
 * registered, an Accept-Language header. The GET, POST and DELETE helpers hide the base methods
 * with new, pass their path through CreateRequestUrl, log it, then delegate to HttpClient. The
 * JSON helpers serialize with Json.NET, and the Extensions class reads responses back the same
 * way.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using Bradelin.Common.Enums;
using Bradelin.Mobile.Core.Logging;
using Bradelin.Mobile.Core.Logging.Enums;
using Bradelin.Mobile.Core.Services.I18n;

namespace Bradelin.Mobile.Core.Api.Communication
{
    /// <summary>
    /// <see cref="HttpClient"/> with logging and generic get/post functionality built-in.
    /// </summary>
    public class ApiHttpClient : HttpClient
    {
        #region Constructors

        /// <summary>
        /// Instantiate a new Bradelin client.
        /// </summary>
        /// <param name="apiAddress">Api endpoint.</param>
        /// <param name="accessToken">Optional access token for authenticated requests.</param>
        /// <param name="vendorApiKey">Optional vendor api key.</param>
        public ApiHttpClient( Uri apiAddress, string accessToken = null, Guid? vendorApiKey = null)
        {
            // Every helper reads BaseAddress through CreateRequestUrl, so a null apiAddress makes
            // later requests throw.
            BaseAddress = apiAddress;

            // setup HTTP headers
            DefaultRequestHeaders.Accept.Add( new MediaTypeWithQualityHeaderValue( "application/json" ) );
            // The header is added only when a key is given, and the Guid is sent in its default
            // hyphenated form.
            if (vendorApiKey != null)
                DefaultRequestHeaders.Add("Sofa1ApiKey", vendorApiKey.ToString());
            // A null or empty token leaves requests unauthenticated instead of sending an empty
            // Bearer header.
            if( !string.IsNullOrEmpty( accessToken ) )
                DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue( "Bearer", accessToken );

            // set language
            if( SimpleIoc.Default.IsRegistered<ILocalizationService>() )
            {
                // The language is read once here, so a later locale change only affects clients
                // created afterwards.
                var locService = SimpleIoc.Default.GetInstance<ILocalizationService>();
                // Only the two-letter code is sent, for example de for a German culture, with no
                // region.
                DefaultRequestHeaders.AcceptLanguage.Add(new StringWithQualityHeaderValue(locService.GetCurrentCultureInfo().TwoLetterISOLanguageName));
            }
        }

        #endregion

        #region HttpClient overrides

        /// <summary>
        /// GET with logging.
        /// </summary>
        public new Task<HttpResponseMessage> GetAsync( string method )
        {
            // Because this hides rather than overrides GetAsync, a call through an
            // HttpClient-typed reference skips URL building and logging.
            var url = CreateRequestUrl( method );
            LogService.Instance.LogDebug( "API Send: " + url, EnLogSource.System );
            return base.GetAsync( url );
        }

        /// <summary>
        /// POST with logging.
        /// </summary>
        public new Task<HttpResponseMessage> PostAsync( string method, HttpContent content )
        {
            var url = CreateRequestUrl( method );
            LogService.Instance.LogDebug( "API Send: " + url, EnLogSource.System );
            // Only the URL is logged here, not the request body.
            return base.PostAsync( url, content );
        }

        /// <summary>
        /// POST with logging and cancellation.
        /// </summary>
        public new Task<HttpResponseMessage> PostAsync( string method, HttpContent content, CancellationToken ct )
        {
            var url = CreateRequestUrl( method );
            LogService.Instance.LogDebug( "API Send: " + url, EnLogSource.System );
            // The token goes to HttpClient, so cancelling it aborts the pending send.
            return base.PostAsync( url, content, ct );
        }

        /// <summary>
        /// POST as JSON with logging.
        /// </summary>
        public Task<HttpResponseMessage> PostAsJsonAsync( string method, object data )
        {
            // The serialized body is written to the debug log before sending.
            var json = JsonConvert.SerializeObject( data );
            LogService.Instance.LogDebug( "API Send: " + method + " : " + json, EnLogSource.System );
            var content = new StringContent( json, Encoding.UTF8, "application/json" );
            // This calls the logging PostAsync overload, so one call writes two log lines: one
            // with the JSON, one with the full URL.
            return PostAsync( method, content );
        }

        /// <summary>
        /// PUT as JSON with logging.
        /// </summary>
        public Task<HttpResponseMessage> PutAsJsonAsync( string method, object data )
        {
            // The URL is built here and the inherited PutAsync is called directly, so only one log
            // line is written.
            var url = CreateRequestUrl( method );
            var json = JsonConvert.SerializeObject( data );
            LogService.Instance.LogDebug( "API Send: " + url + " : " + json, EnLogSource.System );
            var content = new StringContent( json, Encoding.UTF8, "application/json" );
            return PutAsync( url, content );
        }

        /// <summary>
        /// DELETE with logging.
        /// </summary>
        public new Task<HttpResponseMessage> DeleteAsync( string method )
        {
            var url = CreateRequestUrl( method );
            LogService.Instance.LogDebug( "API Send: " + url, EnLogSource.System );
            return base.DeleteAsync( url );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A path that already starts with the base address, compared case-insensitively, is
        /// returned unchanged. Otherwise the two strings are joined with no separator, so a base
        /// ending in /api/ plus orders/5 gives /api/orders/5. A base without a trailing slash
        /// therefore needs the slash in the path. A null path throws on StartsWith.
        /// </summary>
        private string CreateRequestUrl( string path )
        {
            if (path.StartsWith(BaseAddress.ToString(), StringComparison.CurrentCultureIgnoreCase)) return path;
            return $"{BaseAddress}{path}";
        }

        #endregion
    }


    /// <summary>
    /// Json.NET counterpart to the client's JSON helpers, for reading response bodies.
    /// </summary>
    public static class Extensions
    {
        #region Public Methods

        /// <summary>
        /// Get the content of a <see cref="HttpContent"/> as a specific type.
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="content"></param>
        /// <returns></returns>
        public static async Task<TResult> ReadAsAsync <TResult>( this HttpContent content )
        {
            // The whole body is buffered as a string first, and malformed JSON makes Json.NET
            // throw.
            return JsonConvert.DeserializeObject <TResult>( await content.ReadAsStringAsync() );
        }

        #endregion
    }
}
