/*
 * Signs each outgoing request with an HMAC-SHA512 Authorization header. AuthenticateRequestMessage
 * stamps the Date header, resolves the request URI against the base URI, and passes a fresh nonce
 * and the body to BuildHmacAuthHeader. That method hashes the newline-joined text from
 * BuildHmacDigestContent with the secret, then prefixes the key and nonce to the digest.
 */
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace C9Automation.BackEndApis
{
    public class HmacAuthenticator : IAuthenticator
    {
        private readonly Uri _baseUri;
        private readonly ApiKeyPair _apiKeyPair;
     
        /// <summary>
        /// Standard Hmac with the SHA512 digest
        /// </summary>
        public HmacAuthenticator(Uri baseUri, ApiKeyPair apiKeyPair)
        {
            this._baseUri = baseUri;
            this._apiKeyPair = apiKeyPair;
        }

        public HttpRequestMessage AuthenticateRequestMessage(HttpRequestMessage requestMessage)
        {
            // The same Date value is passed into the signed content, so the header and the
            // signature carry one timestamp.
            requestMessage.Headers.Date = DateTimeOffset.UtcNow;
            // new Uri(base, relative) makes a relative RequestUri absolute, while an absolute
            // RequestUri replaces the base. Reading the body blocks until the content is buffered,
            // and a request without content signs an empty body.
            var authHeader = BuildHmacAuthHeader(requestMessage.Method, new Uri(_baseUri,requestMessage.RequestUri), Guid.NewGuid(), requestMessage.Headers.Date.Value.UtcDateTime, requestMessage.Content?.ReadAsStringAsync().Result );
            requestMessage.Headers.Add("Authorization", authHeader);
            return requestMessage;
        }
        
        
        private string BuildHmacAuthHeader(HttpMethod method, Uri uri, Guid nonce, DateTime timeStamp,
            string body)
        {
            var hmac = new HMACSHA512(Encoding.UTF8.GetBytes(_apiKeyPair.Secret));
            hmac.Initialize();
            var hmacDigestContent =
                BuildHmacDigestContent(method, uri, _apiKeyPair.Key, nonce, timeStamp, body ?? "");
            var authHeader = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(hmacDigestContent)));

            return $"HMACSHA512 {_apiKeyPair.Key}:{nonce}:{authHeader}";
        }
        private string BuildHmacDigestContent(HttpMethod method, Uri uri, string apiKey, Guid nonce, DateTime timeStamp,
            string body)
        {
            var contentToDigest = new StringBuilder();
            contentToDigest.Append($"{method}\n");
            contentToDigest.Append($"https\n"); //This can always be https in our environment
            contentToDigest.Append($"{uri.Host}:{uri.Port}\n");
            // AbsolutePath excludes the query string, so query parameters are not part of the
            // digest.
            contentToDigest.Append($"{uri.AbsolutePath}" + "\n");
            // This fixed text is signed whatever Content-Type the request actually carries.
            contentToDigest.Append($"application/json\n");
            contentToDigest.Append($"{apiKey}" + "\n");
            contentToDigest.Append($"{nonce}\n");
            // The r format writes RFC 1123 GMT text, the same style HTTP uses for the Date header.
            contentToDigest.Append($"{timeStamp:r}\n");
            contentToDigest.Append($"{body}" + "\n");

            return contentToDigest.ToString();
        }
    }
}
