/*
 * Carries the details of one call request on an extension appearance: the dialled, original and
 * post-dial numbers, the target appearance, privacy, recording and audio device choices, and a CTI
 * initiate-call payload. Each request gets a fixed id when it is built, and C9RefNum returns that
 * same id.
 */
using System;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Mvvm;

namespace QuabeVia.Components.Cdt;

public class CdtExtensionAppearanceRequest : BindableBase, ICdtRequest
{
    private readonly ICdtManager _cdtManager;
    public const string IdPrefix = "CDT_";

    public CdtExtensionAppearanceRequest(ICdtManager cdtManager) : this(string.Empty, cdtManager)
    {
    }

    public CdtExtensionAppearanceRequest(string id, ICdtManager cdtManager)
    {
        _cdtManager = cdtManager;
        // A null or empty id is replaced by "CDT_" plus a GUID written as 32 hex digits with no
        // hyphens, so every request ends up with a non-empty id.
        if (string.IsNullOrEmpty(id))
        {
            RequestId = IdPrefix + Guid.NewGuid().ToString("N");
        }
        else
        {
            RequestId = id;
        }
    }

    public string VcName { get; set; }
    public ICdtExtensionViewModel Extension { get; set; }
    public ICdtExtensionAppearanceModel PreferredAppearance { get; set; }
    public string Number { get; set; }
    public string OriginalNumber { get; set; }
    public string PostDial { get; set; }

    public BoxOnInfo BoxOnInfo
    {
        get; set;
    }

    private AudioDeviceTarget? _device;

    public AudioDeviceTarget? Device
    {
        get => _device;
        // Device is the only property here that raises a change notification; the other settable
        // properties are plain.
        set => SetProperty(ref _device, value);
    }

    public string C9RefNum => RequestId;
    public CallType CallType => CallType.HardWarePhone;
    public ICdtSpeedDialViewModel SpeedDialInvokedFrom { get; set; }

    /// <summary>
    /// Always returns false.
    /// </summary>
    public bool GetIsReadyForCallWell()
    {
        return false;
    }

    public string RequestId {get;}
    public bool Privacy { get; set; }
    public bool? RecordingOnDemand { get; set; }
    public InitiateCall CtiInitiateCallRequest { get; set; }
}
