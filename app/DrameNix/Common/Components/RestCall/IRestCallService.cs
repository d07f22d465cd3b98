/*
 * Declares the general HTTP client: POST, PUT, PATCH, GET and DELETE calls. Each call is addressed
 * by a dictionary of string parameters, often with an optional custom URL. Each returns a
 * StatusResponse, a typed StatusResponse<T>, or the raw HttpResponseMessage. Task-returning
 * methods sit beside synchronous ones such as GetData, PostData, PutData and DeleteData. It also
 * exposes a base URI string and an IConnectionProvider, a converter from HttpResponseMessage to
 * StatusResponse, and typed helpers for directory data, user groups, contacts and visible users.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using Polly;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.RestCall
{
	public interface IRestCallService
	{
		string UriC9Rest { get; }

		IConnectionProvider ConnectionProvider { get; }

		/// <summary>
		/// Lets callers of the methods that return a raw HttpResponseMessage get the same
		/// StatusResponse shape the other calls return.
		/// </summary>
		StatusResponse HttpResponseMessageToStatusResponse(HttpResponseMessage response);

		/// <summary>
		/// The most configurable POST. handle401 defaults to true, retry and retryNonSuccessReturn
		/// are flags, and retries is an optional count. waitFunc maps a TimeSpan, an int and the
		/// last HttpResponseMessage to a TimeSpan. pollyData is a string-to-object dictionary.
		/// </summary>
		Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, System.Func<System.TimeSpan, int, HttpResponseMessage, System.TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None, Dictionary<string, object> pollyData = null);

		Task<StatusResponse> PostAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, bool retry = false);

		/// <summary>
		/// Takes a string content argument as well, unlike the POST overloads that take only the
		/// parameter dictionary.
		/// </summary>
		Task<StatusResponse<T>> PostAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string content, bool handle401 = true);

		Task<StatusResponse> PostAsyncJson(Dictionary<string, string> parameters, string jstr, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null);

		Task<StatusResponse> PutAsyncJson(Dictionary<string, string> parameters, string jstr, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null);

		/// <summary>
		/// The Slim variants return the raw HttpResponseMessage and take a nullable
		/// CancellationToken, so null means no token was given.
		/// </summary>
		Task<HttpResponseMessage> PostAsyncSlim(Dictionary<string, string> parameters, string customUrl = null, CancellationToken? cancellationToken = null);

		Task<StatusResponse<T>> GetAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null, bool retry = false, bool retryNonSuccessReturn = false, int? retries = null, System.Func<System.TimeSpan, int, System.Net.Http.HttpResponseMessage, System.TimeSpan> waitFunc = null, CancellationTokenSource cancellationTokenSource = null);

		Task<bool> CheckDirectoryAvailability();

		/// <summary>
		/// T must be a reference type with a parameterless constructor; the address comes from
		/// customUrl alone.
		/// </summary>
		Task<T> GetFromDirectory<T>(string customUrl, CancellationToken cancellationToken = default(CancellationToken)) where T : class, new();

		Task<StatusResponse<Group>> GetUserGroups(CancellationToken cancellationToken = default(CancellationToken));

		Task<List<ContactGetDto>> GetContacts(CancellationToken cancellationToken = default(CancellationToken));

		Task<StatusResponse> CreateContact(ContactPostDto contact);

		Task<StatusResponse> EditContact(ContactPutDto contact);

		Task<StatusResponse> EditContactSpeedDial(ContactSpeedDialPutDto contact);

		Task<StatusResponse> ShareContact(ContactSharePutDto contact);

		/// <summary>
		/// Unlike the other contact calls, deletion returns the raw HttpResponseMessage rather than
		/// a StatusResponse.
		/// </summary>
		Task<HttpResponseMessage> DeleteContact(ContactDeleteDto contact);

		Task<List<VisibleUserDto>> GetAllVisibleUsers(CancellationToken cancellationToken = default(CancellationToken));

		Task<HttpResponseMessage> GetAsyncSlim(Dictionary<string, string> parameters, string customUrl = null, CancellationToken? cancellationToken = null);

		/// <summary>
		/// encodeUrlContent is an optional function from string key-value pairs to HttpContent.
		/// </summary>
		Task<StatusResponse> PutAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool validate = true, string customUrl = null, bool retry = false, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null, CancellationTokenSource cancellationTokenSource = null);

		Task<StatusResponse<T>> PutAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, bool retry = false, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null, CancellationTokenSource cancellationTokenSource = null);

		/// <summary>
		/// Takes the target URL as a required argument, along with the file name and its bytes.
		/// </summary>
		Task<StatusResponse<T>> UploadFileAsync<T>(string url, Dictionary<string, string> parameters, string fileName, byte[] fileBytes, string errorMsgWhenFailDeserialize);

		Task<HttpResponseMessage> DeleteAsync(Dictionary<string, string> parameters, string customUrl = null);

		HttpResponseMessage DeleteData(Dictionary<string, string> parameters, string customUrl = null);

		Task<StatusResponse> PutDataAsync(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null);

		StatusResponse<T> GetData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string fullCustomUrlIncludingParams = null);

		StatusResponse PostData(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null);


		/// <summary>
		/// Unlike the other synchronous calls, this one accepts a Polly Context and a
		/// MessageHeaderType.
		/// </summary>
		StatusResponse<T> PostData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string customUrl = null, MessageHeaderType messageHeaderType = MessageHeaderType.None, Context pollyContext = null);

		StatusResponse PutData(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null);

		StatusResponse<T> PutData<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, bool handle401 = true, string customUrl = null, Func<IEnumerable<KeyValuePair<string, string>>, HttpContent> encodeUrlContent = null);

		Task<StatusResponse<T>> PatchAsync<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string content, bool handle401 = true);

		/// <summary>
		/// As with UploadFileAsync, the URL is required here rather than an optional customUrl.
		/// </summary>
		Task<StatusResponse<T>> PostAsyncCustom<T>(Dictionary<string, string> parameters, string errorMsgWhenFailDeserialize, string url, CancellationTokenSource cancellationTokenSource = null, MessageHeaderType messageHeaderType = MessageHeaderType.None);
	}
}
