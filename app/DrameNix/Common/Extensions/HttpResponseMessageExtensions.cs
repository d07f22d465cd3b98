/*
 * Turns an HttpResponseMessage into a StatusResponse for three body formats: untyped JSON, typed
 * JSON and protobuf. Each public method builds a default response from the HTTP status, returns it
 * at once when there is no content, and otherwise reads the body through a matching Enrich helper.
 * Exceptions from reading or parsing are caught, so the caller then gets the default response; on
 * success the error log manager is cleared, and on failure it is asked whether to log, both for
 * the caller's parameters and the local deserialization error type.
 */
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using DrariRia;
using Google.Protobuf;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using DrameNix.Common.Components.Logging;

namespace DrameNix.Common.Extensions
{
	public static class HttpResponseMessageExtensions
	{
		public static async Task<StatusResponse> SafeDeserializeAsync(this HttpResponseMessage result, string errorMessage, IRestCallErrorLogManager restCallErrorLogManager, IDictionary<string, string> parameters)
		{
			// A null response becomes status 504 with IsSuccessStatusCode false and is
			// returned as is.
			var status = CreateResponse(result);

			// A response without Content keeps the pre-filled status and the message
			// "Un-initialized".
			if (result?.Content == null)
				return status;

			try
			{
				// The assignment happens only when the helper finishes, so after an exception
				// status still holds the CreateResponse values.
				status = await EnrichResponseAsync(result, status);

				restCallErrorLogManager.ClearErrorLog(parameters, RestErrorType.LocalDeSerialization);
			}
			catch (Exception ex)
			{
				// The manager decides from the parameters and error type whether this failure is
				// written to the log.
				if (restCallErrorLogManager.IsLogRequired(parameters, RestErrorType.LocalDeSerialization))
				{
					LogService.Instance.Error(ex, errorMessage);
				}
			}

			return status;
		}

		/// <summary>
		/// Same flow as the untyped overload, with the body parsed into StatusResponse&lt;T&gt;.
		/// </summary>
		public static async Task<StatusResponse<T>> SafeDeserializeAsync<T>(this HttpResponseMessage result, string errorMessage, IRestCallErrorLogManager restCallErrorLogManager, IDictionary<string, string> parameters)
		{
			var status = CreateResponse<T>(result);

			if (result?.Content == null)
				return status;

			try
			{
				status = await EnrichResponseAsync(result, status);

				restCallErrorLogManager.ClearErrorLog(parameters, RestErrorType.LocalDeSerialization);
			}
			catch (Exception ex)
			{
				if (restCallErrorLogManager.IsLogRequired(parameters, RestErrorType.LocalDeSerialization))
				{
					LogService.Instance.Error(ex, errorMessage);
				}
			}

			return status;
		}

		/// <summary>
		/// Same flow again, but the body is decoded as a protobuf message of type T.
		/// </summary>
		public static async Task<StatusResponse<T>> SafeDeserializeProtobufAsync<T>(this HttpResponseMessage result, string errorMessage, IRestCallErrorLogManager restCallErrorLogManager, IDictionary<string, string> parameters) where T : IMessage<T>, new()
		{
			var status = CreateResponse<T>(result);

			if (result?.Content == null)
				return status;

			try
			{
				status = await EnrichProtobufResponseAsync(result, status);

				restCallErrorLogManager.ClearErrorLog(parameters, RestErrorType.LocalDeSerialization);
			}
			catch (Exception ex)
			{
				if (restCallErrorLogManager.IsLogRequired(parameters, RestErrorType.LocalDeSerialization))
				{
					LogService.Instance.Error(ex, errorMessage);
				}
			}

			return status;
		}

		/// <summary>
		/// The message "Un-initialized" marks a response whose body was never read; it stays when
		/// content is missing or parsing throws.
		/// </summary>
		private static StatusResponse CreateResponse(HttpResponseMessage result)
		{
			return new StatusResponse
			{
				Status = result != null ? (int)result.StatusCode : (int)HttpStatusCode.GatewayTimeout,
				StatusMsg = "Un-initialized",
				IsSuccessStatusCode = result != null && result.IsSuccessStatusCode
			};
		}

		private static StatusResponse<T> CreateResponse<T>(HttpResponseMessage result)
		{
			return new StatusResponse<T>
			{
				Status = result != null ? (int)result.StatusCode : (int)HttpStatusCode.GatewayTimeout,
				StatusMsg = "Un-initialized",
				IsSuccessStatusCode = result != null && result.IsSuccessStatusCode
			};
		}

		private static async Task<StatusResponse> EnrichResponseAsync(HttpResponseMessage result, StatusResponse status)
		{
			var readAsStringAsync = await result.Content.ReadAsStringAsync();

			// Any code other than 200, including other 2xx codes such as 204, keeps the raw body
			// text as the message.
			if (result.StatusCode != HttpStatusCode.OK)
			{
				status.StatusMsg = readAsStringAsync;
			}
			else if (string.IsNullOrWhiteSpace(readAsStringAsync))
			{
				status.StatusMsg = "Deserialize: Server returned empty response.";
			}
			else
			{
				// On a 200 with a body, the whole object is replaced by the parsed JSON, so Status
				// and IsSuccessStatusCode then come from the body rather than from the HTTP
				// message.
				status = JsonConvert.DeserializeObject<StatusResponse>(readAsStringAsync, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
			}

			return status;
		}

		private static async Task<StatusResponse<T>> EnrichResponseAsync<T>(HttpResponseMessage result, StatusResponse<T> status)
		{
			var readAsStringAsync = await result.Content.ReadAsStringAsync();

			if (result.StatusCode != HttpStatusCode.OK)
			{
				status.StatusMsg = readAsStringAsync;
			}
			else if (string.IsNullOrWhiteSpace(readAsStringAsync))
			{
				status.StatusMsg = "SafeDeserialize: Server returned empty response.";
			}
			else
			{
				status = JsonConvert.DeserializeObject<StatusResponse<T>>(readAsStringAsync, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
			}

			return status;
		}

		private static async Task<StatusResponse<T>> EnrichProtobufResponseAsync<T>(HttpResponseMessage result, StatusResponse<T> status) where T : IMessage<T>, new()
		{
			using (var contentStream = await result.Content.ReadAsStreamAsync())
			{
				// The stream is decoded before the status is checked, so an error body is also
				// parsed as T and then written back out as JSON text for the message.
				var data = contentStream.DeSerialize<T>();

				if (result.StatusCode != HttpStatusCode.OK)
				{
					status.StatusMsg = JsonConvert.SerializeObject(data);
				}
				else if (contentStream == null || contentStream.Length == 0)
				{
					status.StatusMsg = "SafeDeserialize: Server returned empty response.";
				}
				else
				{
					// A successful decode is wrapped as a one-item list in Data.
					status.Data = new List<T>() { data };
				}
			}

			return status;
		}
	}
}
