/*
 * Treats a token as empty when it is null, a JSON null, an empty array or object, or a zero-length
 * string; " " and 0 count as present.
 */
using Newtonsoft.Json.Linq;

namespace DrameNix.Common.Extensions
{
    public static class JsonExtensions
    {
        public static bool IsNullOrEmpty(this JToken token)
        {
            return 
                token == null ||
                (token.Type == JTokenType.Array && !token.HasValues) ||
                (token.Type == JTokenType.Object && !token.HasValues) ||
                (token.Type == JTokenType.String && token.ToString() == string.Empty) ||
                (token.Type == JTokenType.Null);
        }
    }
}
