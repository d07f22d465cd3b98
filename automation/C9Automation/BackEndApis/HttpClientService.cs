/*
 * Caches HttpClient instances so that callers asking for the same base address and redirect
 * setting share one client. GetHttpClient builds a key from both values and scans the static
 * dictionary for a key that is equal by value. It creates and stores a client only when no key
 * matches. Clients that do not follow redirects get a handler with auto-redirect off and a
 * two-second timeout. This class never removes or disposes a cached client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace C9Automation.BackEndApis
{
    /// <summary>
    /// This is a simple HttpClientFactory.
    /// </summary>
    public static class HttpClientService
    {
        /// <summary>
        /// Dictionary key; two contexts are equal when their base URIs are equal and their redirect
        /// flags match.
        /// </summary>
        private class HttpClientContext : IEquatable<HttpClientContext>
        {
            public HttpClientContext(Uri baseUri, bool allowRedirect = true)
            {
                this.BaseUri = baseUri;
                this.AllowRedirect = allowRedirect;
            }
            
            public Uri BaseUri { get; set;}
            public bool AllowRedirect { get; set; }

            public bool Equals(HttpClientContext other)
            {

                if (other == null)
                {
                    return false;
                }
                
                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return this.BaseUri.Equals(other.BaseUri) && this.AllowRedirect == other.AllowRedirect;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                
                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                return Equals((HttpClientContext) obj);
            }

            /// <summary>
            /// Combines the same two fields that Equals compares, so equal contexts produce equal
            /// hash codes.
            /// </summary>
            public override int GetHashCode()
            {
                return (this.BaseUri.GetHashCode() * 397) ^ this.AllowRedirect.GetHashCode();
            }
            
        }
        
        
        static private Dictionary<HttpClientContext,HttpClient> _httpClients = new Dictionary<HttpClientContext,HttpClient>();
        public static HttpClient GetHttpClient(Uri baseAddress, bool allowRedirect = true)
        {
            var context = new HttpClientContext(baseAddress,allowRedirect);
            // Compares each stored key with Equals in turn instead of a hashed lookup. When
            // nothing matches, the default pair's Value is null, which triggers creation.
            HttpClient client = _httpClients.FirstOrDefault(item => item.Key.Equals(context)).Value;

            if (client == null)
            {
                if (context.AllowRedirect)
                {
                    client = new HttpClient()
                    {
                        BaseAddress = baseAddress
                    };
                }
                else
                {
                    HttpClientHandler httpClientHandler = new HttpClientHandler()
                    {
                        AllowAutoRedirect = false
                    };
                    //Set a small timeout for clients that do not follow redirects.
                    client = new HttpClient(httpClientHandler)
                    {
                        BaseAddress = baseAddress,
                        Timeout = TimeSpan.FromSeconds(2),
                    };
                }

                // The stored client is returned to every later caller with the same context, so
                // DefaultRequestHeaders changes made by one caller are seen by all.
                _httpClients.Add(context,client);
            }

            return client;
        }
    }
}
