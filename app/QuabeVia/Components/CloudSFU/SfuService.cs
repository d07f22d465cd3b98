/*
 * Gets SFU socket ids for buttons named by c9 references and pushes them to the gateway service.
 * After LogOn subscribes to the gateway's socket-id requests, each requested reference is queued
 * in a concurrent bag and a signal goes through a throttled subject, so a burst of requests is
 * drained and sent as one batch. UpdateSfu posts the batch to the REST service, sets each returned
 * socket id on the gateway in parallel, and then runs an optional callback. If the query fails,
 * every reference gets an empty id instead.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Models;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using C9Logging.Contracts;
using MineTra.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace QuabeVia.Components.CloudSFU
{
    public class SfuService : ISfuService, IDisposable
    {
        /// <summary>
        /// Quiet period for the throttle: OnSfuEvent fires only after no new request has arrived
        /// for 100 ms.
        /// </summary>
        private const double ThrottleTimeMs = 100;

        private readonly ILogService _logService;

        private readonly IGatewayService _gatewayService;
        private readonly IRestCallService _restCallService;
        private readonly IUserInfoCacheService _userInfoCacheService;

        private IDisposable _sfuSockIdRequestSubscription;

        private readonly Subject<object> _sfuObserver;
        /// <summary>
        /// References waiting to be batched; filled from the gateway's request stream and emptied
        /// by OnSfuEvent, possibly on different threads.
        /// </summary>
        private readonly ConcurrentBag<string> _cachedC9Refs;

        public SfuService(ILogService logService,
            IGatewayService gatewayService,
            IRestCallService restCallService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;

            _gatewayService = gatewayService;
            _restCallService = restCallService;
            _userInfoCacheService = userInfoCacheService;

            _sfuObserver = new Subject<object>();
            _cachedC9Refs = new ConcurrentBag<string>();

            // Throttle keeps only the last signal of a burst; the payload is null, so only the
            // timing matters and the real data sits in _cachedC9Refs.
            _sfuObserver.Throttle(TimeSpan.FromMilliseconds(ThrottleTimeMs))
                .Subscribe(OnSfuEvent);
        }

        public void SetEnabledSfuButtons(params string[] c9RefNums)
        {
            _gatewayService.UpdateSfuVcSet(c9RefNums.ToArray());
            _logService.Info($"Enabling SFU for {string.Join(", ", c9RefNums ?? Array.Empty<string>())}");
        }

        public void LogOn()
        {
            // The guard stops repeated LogOn calls from adding a second subscription; Logoff
            // clears the field so a later LogOn can subscribe again.
            if (_sfuSockIdRequestSubscription == null)
            {
                _sfuSockIdRequestSubscription = _gatewayService.SfuSocketIdRequest.Subscribe(SfuSocketIdRequest);
                _logService.Info("Subscribed to SFU SockIdRequest");
            }
        }

        private void SfuSocketIdRequest(string c9Ref)
        {
            _cachedC9Refs.Add(c9Ref);
            _sfuObserver.OnNext(null);
        }

        private void OnSfuEvent(object obj)
        {
            
            var refs = new List<string>();
            // Takes items until the bag is empty, so references added during the drain join this
            // batch; e.g. requests a, b and c within 100 ms produce a single UpdateSfu call with
            // all three.
            while (!_cachedC9Refs.IsEmpty)
            {
                string c9Ref;
                if(_cachedC9Refs.TryTake(out c9Ref))
                {
                    refs.Add(c9Ref);
                }
            }

            if (refs.Any())
                UpdateSfu(refs, null);
        }
        
        public void UpdateSfu(IList<string> c9Refs, Action postUpdateSfuAction)
        {
            /*
             * Only do thing if we actually have references.
             */
            if (!c9Refs.Any())
                return;

            // The continuation runs once the REST call completes; GetSfuMap catches its own
            // errors, so Result holds either the server map or the fallback map.
            GetSfuMap(c9Refs).ContinueWith(sfuTask =>
            {
                // Tasks are collected so the callback runs only after every gateway update has
                // finished; if one throws, WaitAll rethrows and the callback is not reached.
                var taskList = new List<Task>();

                foreach (var sfu in sfuTask.Result)
                {
                    // Each socket id goes to the gateway on its own task, so the updates run
                    // concurrently.
                    var t = Task.Factory.StartNew(() =>
                    {
                        _gatewayService.UpdateSfuSocketId(sfu.Key, sfu.Value);
                    });
                    
                    taskList.Add(t);

                    _logService.Info($"Sfu Task setup for C9Ref: {sfu.Key}, SocketId: {sfu.Value}");
                }

                // Wait for tasks to finish
                Task.WaitAll(taskList.ToArray());

                // Execute PostUpdateSfu
                postUpdateSfuAction?.Invoke();
            });
        }

        /// <summary>
        /// Returns a map from reference to socket id. When the response is missing or unsuccessful,
        /// or anything throws, every reference maps to an empty string; Distinct removes repeated
        /// references so ToDictionary does not throw on duplicate keys (a, a, b gives two entries).
        /// </summary>
        private async Task<Dictionary<string, string>> GetSfuMap(IList<string> c9RefNums)
        {
            try
            {
                var urlData = new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"action", "sfu"},
                    {"cmd", "sfuv2"}
                };

                JObject body = new JObject();

                JObject userPreferences = new JObject();

                // The body sent has the form {sfuUserPreferences: {both region fields empty},
                // allocateSfuForButtons: [references in input order]}.
                userPreferences.Add("sfuRegionByProbe", "");
                userPreferences.Add("sfuRegionByGeoIP", "");

                JArray sfuButtons = new JArray();

                for (int i = 0; i < c9RefNums.Count; i++)
                {
                    sfuButtons.Add(c9RefNums[i]);
                }

                body.Add("sfuUserPreferences", userPreferences);
                body.Add("allocateSfuForButtons", sfuButtons);

                var serverResponse = await _restCallService.PostAsyncJson(urlData,
                    body.ToString(),
                    "SFU deserialize failed");


                if ((serverResponse != null) && serverResponse.IsSuccessStatusCode)
                {
                    // The JSON payload is read from StatusMsg, and only the first data entry's
                    // socketIds map is returned; a missing entry throws, is caught by the general
                    // handler below, and leads to the fallback.
                    var sfuResult = JsonConvert.DeserializeObject<SfuV2Response>(serverResponse.StatusMsg);

                    return sfuResult.data[0].socketIds;
                }
            }
            catch (TaskCanceledException ex)
            {
                // A TaskCanceledException is logged as a timeout, quoting the HTTP client's
                // configured timeout.
                _logService.Error(ex, $"SFU request timed out after {_restCallService.ConnectionProvider.HttpClientTimeOutSeconds} seconds");
            }
            catch (Exception e)
            {
                _logService.Warn(e, $"SFU query failed with error={e.Message}");
            }

            //fallback. return each key with empty value, this will disable SFU

            return c9RefNums.Distinct().ToDictionary(x => x, y => string.Empty);
        }

        public void Logoff()
        {
            // This stops new requests from being queued; signals already sent through the
            // throttled subject still reach OnSfuEvent.
            _sfuSockIdRequestSubscription?.Dispose();
            _sfuSockIdRequestSubscription = null;
        }

        public void Dispose()
        {
            _sfuSockIdRequestSubscription?.Dispose();
            _sfuSockIdRequestSubscription = null;
        }
    }

    public class SfuResponse
    {
        public System.Collections.Generic.Dictionary<string, string> Sfu { get; set; }
    }

    public class SfuSocketIds
    {
        public System.Collections.Generic.Dictionary<string, string> socketIds { get; set; }
    }

    /// <summary>
    /// Shape of the sfuv2 response; GetSfuMap reads only data[0].socketIds.
    /// </summary>
    public class SfuV2Response
    {
        public string statusMsg;
        public SfuSocketIds[] data;
        public string status;
    }
}
