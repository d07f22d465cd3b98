/*
 * Turns name/value string pairs into a form-urlencoded HTTP body. The constructor passes the pairs
 * to GetContentByteArray, which escapes each key and value through Encode and EscapeUri, joins
 * them as key=value with '&', and converts the text to bytes for the ByteArrayContent base.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace DrameNix.Common.Components.UserPreferences
{
    public class FormUrlEncodedContentExtension : ByteArrayContent
    {
        public FormUrlEncodedContentExtension(IEnumerable<KeyValuePair<string, string>> nameValueCollection)
            : base(GetContentByteArray(nameValueCollection))
        {
            Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
        }

        public static byte[] GetContentByteArray(IEnumerable<KeyValuePair<string, string>> nameValueCollection)
        {
            if (nameValueCollection == null)
            {
                throw new ArgumentNullException("nameValueCollection");
            }
            // Encode and concatenate data
            StringBuilder builder = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in nameValueCollection)
            {
                // '&' is written only once some text exists, so it falls between pairs and never
                // before the first; an empty sequence yields an empty byte array.
                if (builder.Length > 0)
                {
                    builder.Append('&');
                }
                builder.Append(Encode(pair.Key));
                builder.Append('=');
                builder.Append(Encode(pair.Value));
            }
            return Encoding.GetEncoding(28591).GetBytes(builder.ToString());
        }

        private static string Encode(string data)
        {
            // A null or empty key or value becomes empty text, so the pair ("a", null) is written
            // as "a=".
            if (string.IsNullOrEmpty(data))
            {
                return string.Empty;
            }
            // Escape spaces using '+' for compatibility with URI encoding used by browsers
            return EscapeUri(data).Replace("%20", "+");
        }

        public static string EscapeUri(string dataString)
        {
            
            // Short strings are escaped in one call; longer ones are escaped in 65500-character
            // slices and the results are joined. For 131000 characters loops is 2: slices
            // [0,65500) and [65500,131000) are escaped, and the third pass escapes an empty tail.
            if (dataString.Length < 65500)
            {
                return Uri.EscapeDataString(dataString);
            }

            StringBuilder sb = new StringBuilder();
            int loops = dataString.Length / 65500;

            for (int i = 0; i <= loops; i++)
            {
                if (i < loops)
                {
                    sb.Append(Uri.EscapeDataString(dataString.Substring(65500 * i, 65500)));
                }
                else
                {
                    sb.Append(Uri.EscapeDataString(dataString.Substring(65500 * i)));
                }
            }

            return sb.ToString();
        }
    }
}
