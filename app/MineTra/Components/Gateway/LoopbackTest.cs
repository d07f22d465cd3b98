/*
 * Runs a network loopback test through an event gateway against a STUN server, logs the outcome
 * and schedules the next run on a timer. Initialize must run before StartLoopbackTest, because it
 * supplies the STUN settings and the decryptor used there. StartLoopbackTest clears any pending
 * timer and asks the gateway for either a connect-only test or a QoS test. The gateway's result
 * callbacks log the outcome and arm a new timer: 20 minutes after success, 5 minutes after
 * failure. That timer reruns a 10-second connect-only test. Proxy settings are built from
 * ProxyInfo, and an explicit proxy overrides an auto-detected system proxy.
 */
using System;
using System.Timers;

using C9Logging.Contracts;
using MineTra.Contracts;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Extensions;
using System.Security;
using System.Runtime.ExceptionServices;

namespace MineTra.Components.Gateway
{
    public class LoopbackTest
    {
        private readonly ILogService _logService;

        //Gateway class that utilizes webrtc
        private readonly IEventGateway _eventGateway;

        //Members with stun server settings
        private string _stunUrl;
        private string _stunUserId;
        private SecureString _stunPassword;

        //Timer to call timer method
        private const int FailureRetryIntervalMs = 5 * 60 * 1000;
        private const int SuccessRetryIntervalMs = 20 * 60 * 1000;
        /// <summary>
        /// Holds the single pending rerun; each result callback assigns a new timer here, and
        /// CancelLoopbackTest disables and clears it.
        /// </summary>
        private System.Timers.Timer _retryTimer;

        public bool GatewayHasBeenClosed { get; set; }

        /// <summary>
        /// Chooses whether the connection callbacks finish the cycle themselves, by invoking
        /// OnComplete and scheduling the rerun. In QoS mode, OnQosReport does the scheduling
        /// instead.
        /// </summary>
        bool _testConnectOnly = true;

        public Action<bool> OnComplete;

        IAesUtilities _aesUtilities;

        /// <summary>
        /// A null gateway marks the test as closed, so StartLoopbackTest returns without touching
        /// the gateway.
        /// </summary>
        public LoopbackTest(ILogService logService, IEventGateway eventGateway)
        {
            _logService = logService;
            _eventGateway = eventGateway;

            //Mark the gateway as closing... that is have we been asked to shut down.
            if (eventGateway == null)
            {
                GatewayHasBeenClosed = true;
            }
        }

        /// <summary>
        /// The password is kept as a SecureString and is decrypted with the AES utilities only when
        /// a test starts, so it is expected in encrypted form here.
        /// </summary>
        public void Initialize(IAesUtilities aesUtilities, string stunUrl, string stunUname, string stunPassword)
        {
            _aesUtilities = aesUtilities;

            _stunUrl = stunUrl;
            _stunUserId = stunUname;
            _stunPassword = stunPassword.ConvertToSecureString();
        }


        [HandleProcessCorruptedStateExceptions]
        public void StartLoopbackTest(int lengthMs, bool connectOnly)
        {
            // Cancelling first stops a pending timer from firing a second test while this one
            // runs; it also happens when the gateway is closed, which stops further reruns.
            CancelLoopbackTest();

            //Runs StartloopbackTest network connection test
            if(GatewayHasBeenClosed)
            {
                return;
            }

            // Remembered so that the later gateway callbacks know which mode the current test is
            // in.
            _testConnectOnly = connectOnly;

            // A connect-only run requests EstablishConnection, any other run requests
            // ProcessQosTest, and lengthMs is passed through as the test length.
            _eventGateway.StartLoopbackTest(connectOnly? C9LoopbackTestType.EstablishConnection : C9LoopbackTestType.ProcessQosTest, _stunUrl, _stunUserId, _aesUtilities.Decrypt(_stunPassword.ConvertToUnsecureString()), lengthMs);
            _logService.Info($"method='QosLoopbackTest' action='QosLoopbackStarted' url='{_stunUrl}' TestDurationMs='{lengthMs}'");
        }

        public void CancelLoopbackTest()
        {
            if (_retryTimer != null)
            {
                _retryTimer.Enabled = false;
                _retryTimer = null;
            }
        }

        /// <summary>
        /// Retries are always connect-only and last 10,000 ms. Because StartLoopbackTest disables
        /// and clears the timer first, each scheduled timer triggers only one run.
        /// </summary>
        private void RetryTimerHandler(object sender, EventArgs e)
        {
            //Runs the connection test again when the retry interval has elapsed
            StartLoopbackTest(10000, true);
        }

        public void OnConnectionSuccess(string arg)
        {
            _logService.Info($"method='QosLoopbackTest' action='QosLoopbackResult' result='PASSED'");

            // In QoS mode this callback only logs, and the QoS report that follows schedules the
            // rerun.
            if (_testConnectOnly)
            {
                OnComplete(true);
                _retryTimer = new System.Timers.Timer(SuccessRetryIntervalMs);
                _retryTimer.Elapsed += RetryTimerHandler;
                _retryTimer.Enabled = true;
            }
        }

        //Runs StartloopbackTest Network connection test
        //If it fails, it does every retry interval
        //Tries again after 5 mins
        public void OnConnectionFailed()
        {
            _logService.Error($"method='QosLoopbackTest' action='QosLoopbackResult' result='FAILED CONNECTION'");

            if (_testConnectOnly)
            {
                OnComplete(false);
                _retryTimer = new System.Timers.Timer(FailureRetryIntervalMs);
                _retryTimer.Elapsed += RetryTimerHandler;
                _retryTimer.Enabled = true;
            }
        }

        public void OnQosReport(string arg)
        {
            //Runs StartloopbackTest Quality Of Service report, logs the roundtrip stats: jitter, packet loss, RTT, etc
            string logText;
            bool isErr = false;

            try
            {
                // The JSON keys are expected in camelCase, for example "avgRttMs" for AvgRttMs.
                QosStats qosStats = JsonConvert.DeserializeObject<QosStats>(arg, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });

                logText = $"method='QosLoopbackTest' action='QosLoopbackResult' url='{_stunUrl}' result='";

                // A false result is logged as an error and leads to the 5-minute retry interval.
                if (qosStats.result)
                {
                    logText += "Passed'";
                }
                else
                {
                    isErr = true;
                    logText += "FAILED'";
                }

                // Float values are rounded to two decimals, so an AvgRttMs of 23.4567 is logged as
                // 23.46; bit rates are logged unchanged.
                logText += $" TestDurationSec='{Math.Round(qosStats.TestDurationSec,2)}' PacketLoss%='{Math.Round(qosStats.PacketLoss, 2)}' RxBitRateBps='{qosStats.RxBitRateBps}' TxBitRateBps='{qosStats.TxBitRateBps}' RxPacketRateMs='{Math.Round(qosStats.RxPacketRateMs, 2)}' TxPacketRateMs='{Math.Round(qosStats.TxPacketRateMs, 2)}' AvgJitMs='{Math.Round(qosStats.AvgJitMs, 2)}' AvgRttMs='{Math.Round(qosStats.AvgRttMs, 2)}'";
            }
            catch (Exception ex)
            {
                // Any exception while parsing, such as one from malformed JSON, counts as a
                // failure and therefore gives an error log and the 5-minute retry.
                isErr = true;
                logText = $"method='QosLoopbackTest' action='QosLoopbackResult' url='{_stunUrl}' result=FAILED' Exception analyzing test results {ex.ToString()}";
            }

            if (isErr)
            {
                _logService.Error(logText);
            }
            else
            {
                _logService.Info(logText);
            }

            // Unlike the connection callbacks, this reschedules in every case, choosing 5 minutes
            // on error and 20 minutes otherwise.
            _retryTimer = new System.Timers.Timer(isErr? FailureRetryIntervalMs : SuccessRetryIntervalMs);
            _retryTimer.Elapsed += RetryTimerHandler;
            _retryTimer.Enabled = true;
        }
    }

    public class QosStats
    {
        public bool result { get; set; }
        public float TestDurationSec { get; set; }
        public float PacketLoss { get; set; }
        public int RxBitRateBps { get; set; }
        public int TxBitRateBps { get; set; }
        public float RxPacketRateMs { get; set; }
        public float TxPacketRateMs { get; set; }
        public float AvgJitMs { get; set; }
        public float AvgRttMs { get; set; }
    }

    public class ProxySettings
    {
        public bool UseProxy { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Auto-detection is applied first, and EnableProxy then overwrites every field. With both
        /// flags set, the explicit values win; with neither set, the result has UseProxy false,
        /// empty strings and port 0.
        /// </summary>
        public static ProxySettings GetProxySettings(ProxyInfo proxyInfo)
        {
            bool useProxyInfo = false;
            Uri uri = new Uri("https://rest.service.example");
            string address = string.Empty;
            int port = 0;
            string username = string.Empty;
            string password = string.Empty;

            if (proxyInfo.EnableAutoProxyDetection)
            {
                //Use the system proxy if it does not bypass the service host.
                useProxyInfo = !System.Net.WebRequest.GetSystemWebProxy().IsBypassed(uri);
                if (useProxyInfo)
                {
                    address = System.Net.WebRequest.GetSystemWebProxy().GetProxy(uri).Host;
                    port = System.Net.WebRequest.GetSystemWebProxy().GetProxy(uri).Port;

                    // Credentials come from ConnectionProvider.NetworkCredential when it is set;
                    // otherwise the username and password stay empty.
                    var adapter = ConnectionProvider.NetworkCredential;
                    if (adapter != null)
                    {
                        username = adapter.UserName;
                        password = adapter.Password;
                    }
                }
            }

            if (proxyInfo.EnableProxy)
            {
                useProxyInfo = true;
                address = proxyInfo.ProxyAddress;
                port = proxyInfo.ProxyPort;
                username = proxyInfo.ProxyUserName;
                // The stored SecureString is turned back into a plain string for the returned
                // settings.
                password = proxyInfo.ProxyUserPassword.ConvertToUnsecureString();
            }

            return new ProxySettings { UseProxy = useProxyInfo, Address = address, Port = port, Username = username, Password = password };
        }
    }
}
