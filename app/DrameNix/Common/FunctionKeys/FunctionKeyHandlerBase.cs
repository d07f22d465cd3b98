/*
 * Base class shared by every function key handler. It holds the log and function services and
 * exposes bindable Label, Description and Category, which subclasses set in their constructors. It
 * also tracks an LED State. Changing State runs the StateUpdated hook for subclasses, then queues
 * a CloudHub LED sync that refreshes the LEDs when Sync returns true.
 */
using System.Collections.Generic;

namespace DrameNix.Common.FunctionKeys
{
    using C9Logging.Contracts;

    using DrameNix.Common.Components.UserPreferences;

    using Prism.Mvvm;

    using Services;

    public abstract class FunctionKeyHandlerBase : BindableBase, IFunctionKeyHandler
    {
        protected readonly ILogService _logService;
        protected readonly IFunctionService FunctionService;

        private string _label;
        private string _description;
        private string _category;

        private FunctionState _state;

        public abstract MappedFunctionKey MappedFunction { get; }

        public abstract void PressButton(bool pressed, bool fromCloudHub);

        protected FunctionKeyHandlerBase(ILogService logService, IFunctionService functionService)
        {
            _logService = logService;
            FunctionService = functionService;

            // FunctionService is assigned first because a changing State uses it to queue the LED
            // sync.
            State = FunctionState.Off;
        }

        public string Label { get => _label; protected set { SetProperty(ref _label, value); } }

        public string Description { get => _description; protected set { SetProperty(ref _description, value); } }

        public string Category { get => _category; protected set { SetProperty(ref _category, value); } }

        public FunctionState State
        {
            get => _state;
            set
            {
                var oldState = _state;

                // SetProperty returns false when the value is unchanged, so repeated assignments
                // skip both the hook and the LED queue.
                if (SetProperty(ref _state, value))
                {
                    StateUpdated(oldState, value);

                    // The sync runs later on the CloudHub queue, after StateUpdated has already
                    // returned.
                    FunctionService.CloudHubService.Value.QueueService.Queue.Enqueue(() =>
                    {
                        if (FunctionService.CloudHubService.Value.Storage.Leds.Sync(FunctionService.CloudHubService.Value))
                        {
                            FunctionService.CloudHubService.Value.Storage.Leds.Refresh();
                        }
                    });
                }
            }
        }

        protected virtual void StateUpdated(FunctionState oldState, FunctionState newState) { }
    }
}
