/*
 * Common contract for dial pad items. It joins change notification, disposal, identity, search,
 * call type, search toggling, press commands and pending state from its base interfaces with
 * float, latching, label, device and cloud hub cache members. The three generic invoke interfaces
 * below are contravariant in a struct mode enum such as InvokeMode or PbxInvokeMode.
 */
using MineTra.Contracts;
using System;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Models;
using DrameNix.Common.DialPadState.CloudHub;


namespace DrameNix.Common.DialPadState
{
    public interface IDialPadItem : System.ComponentModel.INotifyPropertyChanged, INotifiable, IDisposable, IIdSpecific, ISearchResult, ICallType, IMultiActionSearchToggle, IUiButtonPressAware, IPendingAware
    {
        bool AllowFloat { get; set; }
        bool AllowRemoteActiveFloat { get; set; }

        string ButtonLabel { get; set; }
        bool IsLatching { get; set; }
        AudioDeviceTarget AudioDeviceType { get; set; }

        String ButtonContentString { get; set; }
        SocketObject LastReceivedSo { get; set; }

        ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService);
        String GetWaveFileKeyPostFix();
    }

    public interface IInvokable<in T> where T: struct
    {
        /// <summary>
        /// Only this local form takes an InvokeSource; a null audioDeviceTarget names no device.
        /// </summary>
        void Invoke(T invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null);
    }
    public interface IRemoteInvokable<in T> where T: struct
    {
        /// <summary>
        /// The DTO types are written fully qualified because DrameNix.Common.DialPadState also
        /// declares a ReleaseCall delegate. Both requests default to null.
        /// </summary>
        void RemoteInvoke(T invokeMode, string header, AudioDeviceTarget? audioDeviceTarget = null, DrariRia.Dto.InitiateCall initiateCallRequest = null, DrariRia.Dto.ReleaseCall releaseCallRequest = null);
    }

    public interface ISymphonyRemoteInvokable<in T> where T: struct
    {
        void SymphonyInvoke(T invokeMode, AudioDeviceTarget? audioDeviceTarget = null);
    }
}
