/*
 * Chooses and checks the audio device for a shout-down request, then hands the request on to
 * multi-press or single-press execution. Which one runs depends on the user's general preferences,
 * read at the time of each call.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using ShoutDownConnection = C9CallTypes.ShoutDown.Connection.ShoutDownConnection;

namespace C9CallTypes.ShoutDown.Connection;

public partial class ShoutDownConnectionStrategy : ConnectionStrategyBase<ShoutDownConnectionRequest, ShoutDownConnectionResult>
{
    private readonly ILogService _logService;
    private readonly IConnectionStore _connectionStore;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;

    public ShoutDownConnectionStrategy(ILogService logService, IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) 
        : base(audioDeviceManager)
    {
        _logService = logService;
        _connectionStore = connectionStore;
        _userPreferenceCacheService = userPreferenceCacheService;
    }
    public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Composite;

    public override ShoutDownConnectionResult Execute(ShoutDownConnectionRequest request)
    {
        // Looks up an existing connection by the source's C9RefNum. The cast gives null when
        // nothing matches or when the match is not a ShoutDownConnection.
        var matched = _connectionStore.Match(request.Source.C9RefNum) as ShoutDownConnection;
        // Device priority: the request's target device first, then the pre-selected device if it
        // is not None, then the selected device mapped with the default shout-down device as
        // fallback.
        var device = request.TargetDevice 
                     ?? (AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None ? AudioDeviceManager.PreSelectedDevice
                         : request.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.GetDefaultDevice(CallType.ShoutDown)));
        // The request is rejected when the device is None, or when there is no existing connection
        // and the device is not usable. An existing connection skips the usability check.
        if (device is AudioDeviceTarget.None || (matched == null && !AudioDeviceManager.IsDeviceUsable(device)))
        {
            AudioDeviceManager.UpdateNotificationsDeviceFailed(device, true);
            return new ShoutDownConnectionResult { Outcome = ConnectionResultOutcome.InvalidInitiateRequest };
        }

        // Multi-press or single-press execution gets the device chosen above, not the raw request
        // value.
        return _userPreferenceCacheService.General.IsMultiPressEnabled ? 
            ExecuteMultiPress(request, device) : 
            ExecuteNonMultiPress(request, device);
    }
}
