/*
 * Drives a Busylight presence light from call and do-not-disturb state. Logon creates the SDK
 * controller, hooks its change events, refreshes status, registers with a hub if one is connected
 * and shows the current light. Callers then push state through RefreshConnections, RefreshDnd or
 * Refresh. Each of these rebuilds the colour in GetParameters (red with the Busy event when any
 * busy connection or DND flag is set, green with the Idle event otherwise) and passes it to
 * SendLight. SendLight does nothing unless UpdateStatus has found an attached device. Logoff shows
 * green, clears the connected and registered flags and logs the controller out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Busylight;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Common.ButtonServices;
using QuabeVia.Common.Commands;
using Prism.Mvvm;
using BusylightColor = Busylight.BusylightColor;

namespace QuabeVia.Components.DialBoard
{
    public class BusylightService : BindableBase, IBusyLightService
    {
        public const string BusyLightServiceSourceName = "Dalmemex Trader";
        public const string IdleEvent = "Idle";
        public const string BusyEvent = "Busy";

        /// <summary>
        /// Brightness as a percentage, applied by GetColorWithIntensity; the default 5 scales a
        /// full 255 channel down to 12.
        /// </summary>
        public int Intensity = 5;
        private Busylight.KuandoSDK _controller;

        /// <summary>
        /// Holds only connections that report busy for the light. It starts empty, so GetParameters
        /// gives idle green before any refresh.
        /// </summary>
        private IList<IConnection> _activeConnections;
        /// <summary>
        /// True when any of the three flags given to RefreshDnd was set; this forces the red busy
        /// colour in GetParameters.
        /// </summary>
        private bool _isAnyDnd;

        public BusylightService()
        {
            _activeConnections = new List<IConnection>();
            // Data source registered with the hub: a non-alert Status type that carries the Idle
            // and Busy events sent by SendLight, and an alert-priority Alert type.
            _cloud9DataSourceParameter = new BusylightHubDataSourceParameter
            {
                DataSourceName = BusyLightServiceSourceName,
                eventnames = new Dictionary<string, BusylightEventType>
                {
                    {
                        "Status", new BusylightEventType
                        {
                            IsAlertPriority = false,
                            EventNames = new List<string>
                            {
                                IdleEvent,
                                BusyEvent
                            }
                        }
                    }
                    ,
                    {
                        "Alert", new BusylightEventType
                        {
                            IsAlertPriority = true,
                            EventNames = new List<string>
                            {
                                "Alert",
                                "Other Notification"
                            }
                        }
                    }
                }
            };

            _defaultPriorityParameter = new BusylightHubPriorityParameter
            {
                enabled = true,
                IsAlertPriority = false,
                sender = BusyLightServiceSourceName,
                eventtype = null,
                eventnames = new List<string>(),
            };
        }

        private void BusylightChanged()
        {

            // The device list is refreshed first because SendLight skips the light while no device
            // is attached.
            UpdateStatus();

            SendLight(GetParameters());
        }

        private void HubModeChanged()
        {
            UpdateStatus();
            // A hub that appears after Logon is registered here, and the guard in RegisterHub
            // stops a second registration.
            RegisterHub();
        }

        private void ControllerOnKuandoHubChanged(string message)
        {
        }

        private void ControllerOnKuandoBoxActivityDetected(bool activitydetected)
        {
        }

        public void Logon()
        {
            // Each Logon builds a new controller and subscribes to its events; the other methods
            // read _controller and rely on Logon having run.
            _controller = new Busylight.KuandoSDK(true, BusyLightServiceSourceName);
            _controller.OnBusylightChanged += BusylightChanged;
            _controller.OnHubModeChanged += HubModeChanged;
            _controller.OnKuandoHubChanged += ControllerOnKuandoHubChanged;
            _controller.KuandoBoxActivityDetected += ControllerOnKuandoBoxActivityDetected;

            // Status must be refreshed before the SendLight call below, which returns early while
            // IsConnected is false.
            UpdateStatus();

            RegisterHub();

            SendLight(GetParameters());
        }

        public void Logoff()
        {
            // Idle green is sent before IsConnected is cleared, because SendLight would otherwise
            // return without touching the light.
            var idleParameters = new BusyLightParameters
            {
                Color = new BusylightColor
                {
                    BlueRgbValue = 0,
                    GreenRgbValue = 255,
                    RedRgbValue = 0
                },
                Event = IdleEvent,
                Intensity = Intensity
            };

            SendLight(idleParameters);

            IsConnected = false;

            // Cleared so the next Logon registers the data source and initial priority again.
            _isRegistered = false;

            _controller?.Logout();
        }

        public void RegisterHub()
        {
            // Registers only while a hub is connected and only once per logon; _isRegistered is
            // set before the two controller calls.
            if (!_controller.IsHubConnected || _isRegistered)
            {
                return;
            }

            _isRegistered = true;
            _controller.RegisterDataSource(_cloud9DataSourceParameter);
            _controller.CreateInitialPriority(_defaultPriorityParameter);
        }

        private void UpdateStatus()
        {
            // Connected means at least one Busylight device is attached, whether or not a hub is
            // present; IsHub tracks the hub separately.
            IsConnected = _controller.GetAttachedBusylightDeviceList()
                .Any();

            IsHub = _controller.IsHubConnected;

            ShortStatus = IsConnected ? "Connected" : "Not Connected";

            Status = IsConnected
                ? $"Busylight Connected"
                : $"Busylight not Connected";
        }

        private bool _isRegistered;

        private readonly BusylightHubDataSourceParameter _cloud9DataSourceParameter;
        private readonly BusylightHubPriorityParameter _defaultPriorityParameter;
        private bool _isConnected;

        public bool IsConnected
        {
            get { return this._isConnected; }
            set { SetProperty(ref _isConnected, value); }
        }

        private bool _isHub;

        public bool IsHub
        {
            get { return this._isHub; }
            set { SetProperty(ref _isHub, value); }
        }

        private string _shortStatus;

        public string ShortStatus
        {
            get { return _shortStatus; }
            set { SetProperty(ref _shortStatus, value); }
        }

        private string _status;

        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        public void RefreshConnections(IList<IConnection> connections)
        {
            // The previous list is replaced, not merged, so an empty list returns the light to
            // idle unless a DND flag is set.
            _activeConnections = connections.Where(c => c.IsBusyOnBusylight())
                .ToList();

            SendLight(GetParameters());
        }

        public void RefreshDnd(bool globalDnd, bool pbxDnd, bool intercomDnd)
        {
            // Any single flag is enough to show busy.
            _isAnyDnd  = globalDnd | pbxDnd | intercomDnd;
            SendLight(GetParameters());
        }

        public void Refresh()
        {
            SendLight(GetParameters());
        }

        public ICommand BusylightLinkCommand { get; }

        public void SendLight(BusyLightParameters parameters)
        {
            if (!IsConnected)
            {
                return;
            }

            // Example: the busy colour at Intensity 5 goes out as red 12, green 0, blue 0 with the
            // Busy event name.
            _controller.Light(parameters.GetColorWithIntensity(), parameters.Event);
        }

        private BusyLightParameters GetParameters()
        {
            var parameters = new BusyLightParameters
            {
                Intensity = Intensity
            };

            // Busy takes precedence: one busy connection or any DND flag gives red and the Busy
            // event.
            if (_activeConnections.Any() || _isAnyDnd)
            {
                parameters.Color = new BusylightColor
                {
                    BlueRgbValue = 0,
                    GreenRgbValue = 0,
                    RedRgbValue = 255
                };

                parameters.Event = BusyEvent;
            }
            else
            {
                parameters.Color = new BusylightColor
                {
                    BlueRgbValue = 0,
                    GreenRgbValue = 255,
                    RedRgbValue = 0
                };

                parameters.Event = IdleEvent;
            }

            return parameters;
        }
    }

    public class BusyLightParameters
    {
        public BusylightColor Color { get; set; }

        public string Event { get; set; }

        public int Intensity { get; set; }

        /// <summary>
        /// Treats Intensity as a percentage and truncates each channel. For red 255 at 5, 255 *
        /// 0.05 = 12.75 becomes 12; at 100 the colour is unchanged. Color must be set before this
        /// is called.
        /// </summary>
        public BusylightColor GetColorWithIntensity()
        {
            return new BusylightColor
            {
                RedRgbValue = (int)(Color.RedRgbValue * (Intensity / 100.0)),
                GreenRgbValue = (int)(Color.GreenRgbValue * (Intensity / 100.0)),
                BlueRgbValue = (int)(Color.BlueRgbValue * (Intensity / 100.0))
            };
        }
    }
}
