/*
 * Declares asynchronous GET, PUT, POST and DELETE calls whose results are Protobuf messages
 * wrapped in a StatusResponse<T>. Each call takes a dictionary of string parameters and may take a
 * message to use when deserialization fails. PUT and POST also send an IMessage body. T must be a
 * Protobuf message type with a parameterless constructor.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using Google.Protobuf;

namespace DrameNix.Common.Components.RestCall
{
	public interface IProtobufService
	{
		Task<StatusResponse<T>> GetAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null, CancellationTokenSource cancellationTokenSource = null) where T : IMessage<T>, new();

		Task<StatusResponse<T>> PutAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize = null, bool validate = true, string customUrl = null, bool retry = false, CancellationTokenSource cancellationTokenSource = null) where T : IMessage<T>, new();

		/// <summary>
		/// Only the POST call accepts a retry count, a MessageHeaderType, and a wait function that
		/// takes a TimeSpan, an int and the last HttpResponseMessage and returns a TimeSpan.
		/// </summary>
		Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, IMessage data, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, System.Func<System.TimeSpan, int, HttpResponseMessage, System.TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None) where T : IMessage<T>, new();

		Task<StatusResponse<T>> DeleteAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string customUrl = null) where T : IMessage<T>, new();
	}
}
