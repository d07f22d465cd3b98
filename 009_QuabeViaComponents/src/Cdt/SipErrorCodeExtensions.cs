namespace QuabeVia.Components.Cdt
{
   public static class SipErrorCodeExtensions
   {
      public static bool IsErrorCode(this int statusCode)
      {
         // SIP 4xx to 6xx count as errors; 700 and above do not.
         return statusCode >= 400 && statusCode < 700;
      }

      public static string ToDisplayMessage(this int statusCode, string statusMessage)
      {
         //https://en.wikipedia.org/wiki/List_of_SIP_response_codes
         //Response codes are grouped into these classes:
         if (statusCode >= 400 && statusCode < 600)
         {
            //4xx, Client Error
            //5xx, Server Error
            return $"Outgoing call failed - {statusMessage} ({statusCode})";
         }

         if (statusCode >= 600 && statusCode < 700)
         {
            // 6xx, Global Failure
            return $"Global Failure - {statusMessage} ({statusCode})";
         }

         // Non-error codes give an empty message, so callers can test for emptiness.
         return string.Empty;
      }
   }
}
