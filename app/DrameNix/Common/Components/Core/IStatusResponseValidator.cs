/*
 * Declares response validation over the query, its parameters, the parsed StatusResponse and the
 * raw HttpResponseMessage. Both overloads return bool and default displayDialogWhen401 to true.
 */
using DrameNix.Common.Models;
using System.Net.Http;
using System.Collections.Generic;

namespace DrameNix.Common.Components.Core
{
    public interface IStatusResponseValidator
    {
        bool Validate(string finalQuery, IDictionary<string, string> parameters, StatusResponse response, HttpResponseMessage responseMessage,
            bool displayDialogWhen401 = true);
        bool Validate<T>(string finalQuery, IDictionary<string, string> parameters, StatusResponse<T> response, HttpResponseMessage responseMessage,
            bool displayDialogWhen401 = true);
    }
}
