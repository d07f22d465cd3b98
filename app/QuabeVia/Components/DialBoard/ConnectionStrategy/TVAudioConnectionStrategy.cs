/*
 * Handles requests to open or close a TV audio broadcast feed. TvAudioConnectionRequest carries
 * the view model, the invoke mode and an optional device. TvAudioConnectionStrategy.Execute
 * resolves a device, looks up any connection already stored under the view model's C9RefNum, and
 * fills a TvAudioConnectionResult with the connections to connect or release. The strategy updates
 * the connection store itself by creating or removing entries, while the result only lists
 * connections.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts;
using Prism.Services.Dialogs;
using System;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.TvAudio.Contracts;


namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
  public class TvAudioConnectionRequest : ConnectionRequestBase, IConnectionRequest<ITvAudioViewModel, CompositeInvokeMode, TvAudioConnectionResult>
  {
    /// <summary>
    /// The base request is keyed by source.C9RefNum, so a null source throws before any field is
    /// set.
    /// </summary>
    public TvAudioConnectionRequest(
      InvokeSource invokeSource,
      ITvAudioViewModel source,
      CompositeInvokeMode invokeMode,
      AudioDeviceTarget? targetDevice)
      : base(invokeSource, source.C9RefNum, targetDevice)
    {
      Source = source;
      InvokeMode = invokeMode;
    }

    public override ConnectionStrategyType StrategyType => ConnectionStrategyType.TvAudio;

    protected override string GetRequestLogDetails()
    {
      return string.Empty;
    }

    protected override string LogInvokeMode()
    {
      return InvokeMode.ToString();
    }

    public Action<TvAudioConnectionResult> ExecuteResult { get; set; }

    public void PostExecution(TvAudioConnectionResult result)
    {

    }

    public ITvAudioViewModel Source { get; }
    public CompositeInvokeMode InvokeMode { get; }
  }

  public class TvAudioConnectionStrategy : ConnectionStrategyBase<TvAudioConnectionRequest, TvAudioConnectionResult>
  {
    private readonly ILogService _logService;
    private readonly IConnectionStore _connectionStore;
    private readonly IAudioDeviceManager _audioDeviceManager;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;

    public TvAudioConnectionStrategy(
      ILogService logService,
      IConnectionStore connectionStore,
      IAudioDeviceManager audioDeviceManager,
      IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
    {
      _logService = logService;
      _connectionStore = connectionStore;
      _audioDeviceManager = audioDeviceManager;
      _userPreferenceCacheService = userPreferenceCacheService;
    }

    public override TvAudioConnectionResult Execute(TvAudioConnectionRequest request)
    {
      // The as-cast turns a stored connection of another type under the same reference number into
      // null. That case is treated as no connection, and a new TV audio connection is created.
      var existing = _connectionStore.Match(request.Source.C9RefNum) as TvAudioConnection;
      // An explicit device on the request wins; otherwise the audio device manager supplies its
      // target for CallType.TvAudio.
      var targetDevice = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.TvAudio);

      // With no audio device, nothing is connected or released and the outcome is InvalidDeviceTarget.
      if (targetDevice == AudioDeviceTarget.None)
      {
        return new TvAudioConnectionResult() { Outcome = ConnectionResultOutcome.InvalidDeviceTarget };
      }

      var result = new TvAudioConnectionResult();
      if (existing is null)
      {
        // A first connection is created regardless of invoke mode, even Disconnect or Toggle.
        result.ToConnect = (TvAudioConnection)_connectionStore.CreateTVAudioConnection(targetDevice, request.Source, request.InvokeMode);
        // Track feature usage adoption
        _logService.Kpi("TVAudio Broadcast used");
      }
      else
      {
        // Any invoke mode not listed here leaves the result empty but still reports Success.
        switch (request.InvokeMode)
        {
          case CompositeInvokeMode.Connect:
            {
              // Connect on an existing feed replaces it with a new connection on the target
              // device; the old one is removed without being added to ToRelease.
              _connectionStore.RemoveConnection(existing);
              result.ToConnect = (TvAudioConnection)_connectionStore.CreateTVAudioConnection(targetDevice, request.Source, request.InvokeMode);
              // This flag is set on every reconnect, even when the target equals the device the
              // old feed used.
              result.IsSwitchingDevice = true;
              break;
            }
          // Disconnect and Toggle both close an open feed.
          case CompositeInvokeMode.Disconnect:
          case CompositeInvokeMode.Toggle:
            {
              _connectionStore.RemoveConnection(existing);
              result.ToRelease.Add(existing);
              break;
            }
        }
      }

      // Both the creation and release paths reach this line; only a missing device yields a
      // different outcome.
      result.Outcome = ConnectionResultOutcome.Success;

      return result;
    }

    public override ConnectionStrategyType StrategyType => ConnectionStrategyType.TvAudio;
  }
}
