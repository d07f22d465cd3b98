/*
 * Declares the client side of the RPC link to the media host: connecting and authenticating,
 * starting and stopping the media, logging, HID and recording services, and calling through to the
 * audio engine, devices, playback, HID I/O, recordings and firmware upload. Callbacks from the
 * host arrive through the listener set with SetListener. The connection address and port come from
 * StartClient and can be read back with GetIp and GetPort.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Dalmemex;

namespace MineTra.Contracts
{
    public interface IC9RpcClient
    {
        /// <summary>
        /// Sets the address and port that the later RPC calls use.
        /// </summary>
        void StartClient(string ip, string port);

        /// <summary>
        /// Authenticates with the token and completes with a bool for success; the token source is
        /// passed in so the caller can cancel.
        /// </summary>
        Task<bool> StartRpcClient(string authToken, CancellationTokenSource tokenSource, bool withProxy);

        /// <summary>
        /// isResume defaults to false, which marks a fresh start rather than a resume.
        /// </summary>
        Task StartMediaService(bool isResume = false);

        Task StartLoggingService();

        Task StartHidService();

        Task StartRecordingService();

        /// <summary>
        /// By default the services stop with shouldStopICA true and with pending requests awaited.
        /// </summary>
        Task StopAllServices(bool shouldStopICA = true, bool shouldWaitRequests = true);

        /// <summary>
        /// Sends a named media call with its arguments as a string.
        /// </summary>
        void CallMediaApi(string name, string args);

        int StartAudioEngine(int audioDriver, bool enableTls13);

        string[] GetAudioDeviceNames(bool input);

        /// <summary>
        /// The listener receives the host's media callbacks and HID device data.
        /// </summary>
        void SetListener(C9RpcClientListener listener);

        bool IsAnyAudioConnected(string name);

        /// <summary>
        /// Takes a function code, a duration in seconds and a volume, and returns the audio as
        /// signed bytes.
        /// </summary>
        sbyte[] PlayAudioHistory(int func, int timeSec, float volume);

        void UpdateAuthToken(string newAuthToken);

        WindowsAudioDevice[] GetAudioDevices(bool input);

        string ReadCallStatistics(string vcname);

        int GetMicVolume(int device);

        /// <summary>
        /// The hardware volume is read only when the caller passes true.
        /// </summary>
        int GetSpeakerVolume(int device, bool useHardwareVolume = false);

        bool Authenticated();

        bool IsRpcConnected();

        Task FetchThinClientLogFiles();

        void SetEnableRpcRecovery(bool enable);

        /// <summary>
        /// The play calls return an int handle; StopPlayFileLocally takes a device with it, while
        /// the Ex variant takes only the handle.
        /// </summary>
        int StartPlayFileLocally(int device, string filename, int loop, float volume, bool callback);

        int StopPlayFileLocally(int device, int handler);

        int StartPlayFileLocallyEx(int device, string filename, int loop, float volume, bool callback);

        int StopPlayFileLocallyEx(int handler);

        void EnableAdditionalLogging(bool enable);

        string GetDefaultAudioDevice(bool input);

        /// <summary>
        /// Opens the device with the given product and vendor ids and returns an int for it, which
        /// the other HID calls take.
        /// </summary>
        int OpenHidDevice(int pid, int vid);

        int CloseHidDevice(int device);

        bool StartStopHidDeviceEvent(bool start);

        void WriteToHidDevice(int device, byte[] data);

        /// <summary>
        /// The keep-alive interval is given in seconds.
        /// </summary>
        bool StartHidKeepAlive(int device, int intervalSec);

        bool StopHidKeepAlive(int device);

        string GetIp();

        string GetPort();

        string GetCert();

        int GetRecordingConfig();

        string RotateRecording(int type, int device);

        /// <summary>
        /// Rotates the channelized recording of the named channel on one device.
        /// </summary>
        string RotateRecordingChannelized(string vcname, int device);

        /// <summary>
        /// Returns a server stream of strings for the firmware upgrade.
        /// </summary>
        AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade();

        Dalmemex.String GetCloudHubFirmwareVersion();

        /// <summary>
        /// The push calls send a hex file from a local path and report success as a bool.
        /// </summary>
        Task<bool> PushCpuHexFile(string fileLocation);

        Task<bool> PushLcdHexFile(string fileLocation);

        void RefreshCancellationToken();
    }
}
