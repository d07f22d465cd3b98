using C9CallTypes.Composite.Contracts;
using C9CallTypes.RingDown.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using System;

namespace C9CloudHub.Navigators
{
    /// <summary>
    /// Represents the cloud hub signal navigator.
    /// </summary>
    /// <seealso cref="C9CloudHub.Contracts.Elements.Pages.ICloudHubPageNavigator" />
    public class CloudHubSignalNavigator : ICloudHubPageNavigator
    {
        /// <summary>
        /// The log service.
        /// </summary>
        private static readonly ILogService _logService;

        /// <inheritdoc/>
        public string Label => "SIGNAL";

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>
        /// The singleton instance.
        /// </value>
        public static ICloudHubPageNavigator Instance { get; }

        /// <summary>
        /// Initializes static members of the <see cref="CloudHubSignalNavigator"/> class.
        /// </summary>
        static CloudHubSignalNavigator()
        {
            // The log service is assigned before the instance is created, so the instance never
            // sees a null log service.
            _logService = LogService.Instance;
            Instance = new CloudHubSignalNavigator();
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="CloudHubSignalNavigator"/> class from being created.
        /// </summary>
        private CloudHubSignalNavigator() { }

        /// <inheritdoc/>
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Only the key press signals; releasing the key does nothing.
            if (!pressed) return;

            // With no current call well, the null-conditional yields null and none of the type
            // checks match, so the key does nothing.
            ICloudHubCallWell callWell = cloudHubService.Storage.GetCurrentCallWell();
            object callWellItem = callWell?.GetUnderlying();

            // A composite call well is checked only through its selected item; if that item is not
            // a gateway shoutdown, the ringdown branch is not tried either.
            if (callWellItem is ICompositeCallWellItem compositeItem)
            {
                // Only the selected item's underlying is checked for ShoutDown; no other underlying types are checked.
                IConnectionUnderlying selectedItemUnderlying = compositeItem.SelectedItem.Underlying;

                if (selectedItemUnderlying is IShoutDownViewModel shoutdown &&
                    shoutdown.IsGatewayButton)
                {
                    // The signal command is queued on the dispatcher rather than run inline, so it
                    // runs on the dispatcher thread and after this method returns.
                    cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        shoutdown.InvokeSignalCommand.Execute(null);
                    }));

                    // The KPI is logged when the signal is queued, not when the command has run.
                    _logService.Kpi("Signal key used on Shoutdown call on CloudHub.");
                    return;
                }
            }
            else if (callWell?.GetUnderlying() is IRingDownViewModel ringDown &&
                ringDown.IsGatewayButton)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ringDown.InvokeSignalCommand.Execute(null);
                }));

                // Like the shoutdown branch, logging happens when the signal is queued.
                _logService.Kpi("Signal key used on Ringdown call on CloudHub.");
            }
        }
    }
}
