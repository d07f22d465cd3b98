/*
 * Drives an attached Busylight through the KuandoSDK controller. It shows red with the "Busy"
 * event while any busy connection or any do-not-disturb flag is set, and green with "Idle"
 * otherwise. Logon creates the controller, subscribes to its events, reads device and hub state,
 * registers with the hub and sends the first colour. After that, RefreshConnections, RefreshDnd
 * and the controller's change events recompute the colour from the shared `_activeConnections` and
 * `_isAnyDnd` state. Only UpdateStatus sets IsConnected, and SendLight checks that flag before it
 * sends anything to the device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Events;
using Busylight;
using Prism.Events;
using Prism.Mvvm;

namespace QuabeVia.Components.DialBoard
{
    public class BusylightService : BindableBase, IBusyLightService
    {
        public const string BusyLightServiceSourceName = "Dalmemex Trader";
        public const string IdleEvent                  = "Idle";
        public const string BusyEvent                  = "Busy";

        /// <summary>
        /// Stays null until Logon. UpdateStatus and RegisterHub dereference it without a check, so
        /// they must not run before Logon.
        /// </summary>
        private KuandoSDK _controller;
        private bool _isAnyDnd;
        /// <summary>
        /// Tells the hub this source has a non-alert "Status" group holding the Idle and Busy
        /// events and an alert-priority "Alert" group.
        /// </summary>
        private readonly BusylightHubDataSourceParameter _cloud9DataSourceParameter;
        private readonly BusylightHubPriorityParameter _defaultPriorityParameter;

        /// <summary>
        /// Makes RegisterHub register the data source and create the initial priority at most once
        /// per logon. Logoff clears it.
        /// </summary>
        private bool _isRegistered;

        /// <summary>
        /// Used as a percentage of each RGB channel by GetColorWithIntensity. At 5, a full 255
        /// channel is sent as 12.
        /// </summary>
        public int Intensity = 5;

        public BusylightService()
        {
            // Starts as an empty list so GetParameters can call Any() before the first
            // RefreshConnections.
            _activeConnections = new List<IConnection>();

            _cloud9DataSourceParameter = new BusylightHubDataSourceParameter
            {
                DataSourceName = BusyLightServiceSourceName,
                eventnames = new Dictionary<string, BusylightEventType>
                {
                    {
                        "Status", new BusylightEventType
                        {
                            IsAlertPriority = false, EventNames = new List<string> {IdleEvent, BusyEvent}
                        }
                    }
                    ,
                    {
                        "Alert", new BusylightEventType
                        {
                            IsAlertPriority = true,
                            EventNames      = new List<string> {"Alert", "Other Notification"}
                        }
                    }
                }
            };

            _defaultPriorityParameter = new BusylightHubPriorityParameter
            {
                enabled = true, IsAlertPriority = false, sender = BusyLightServiceSourceName, eventtype = null,
                eventnames = new List<string>()
            };
        }

        /// <summary>
        /// Re-reads attached devices and hub state first, because SendLight sends nothing unless
        /// IsConnected is true. The current colour is then re-sent.
        /// </summary>
        private void BusylightChanged()
        {
            UpdateStatus();

            SendLight(GetParameters());
        }

        /// <summary>
        /// After status is refreshed, RegisterHub registers only if the hub is now connected and
        /// registration has not already happened.
        /// </summary>
        private void HubModeChanged()
        {
            UpdateStatus();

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
            _controller = new KuandoSDK(true, BusyLightServiceSourceName);

            _controller.OnBusylightChanged    += BusylightChanged;
            _controller.OnHubModeChanged      += HubModeChanged;
            _controller.OnKuandoHubChanged    += ControllerOnKuandoHubChanged;
            _controller.KuandoBoxActivityDetected += ControllerOnKuandoBoxActivityDetected;

            // UpdateStatus must run before SendLight, or IsConnected would still be false and the
            // first colour would be dropped.
            UpdateStatus();
            RegisterHub();

            SendLight(GetParameters());
        }

        public void Logoff()
        {
            // Sends green at the configured intensity while IsConnected still holds. Once
            // IsConnected is cleared below, SendLight does nothing.
            SendLight(new BusyLightParameters
            {
                Color = new BusylightColor
                {
                    BlueRgbValue  = 0,
                    GreenRgbValue = 255,
                    RedRgbValue   = 0
                }
                ,
                Event = IdleEvent, Intensity = Intensity
            });

            IsConnected  = false;
            _isRegistered = false;
            // The null-conditional lets Logoff run even if Logon never created a controller. In
            // that case the SendLight above was already skipped.
            _controller?.Logout();
        }

        public void RegisterHub()
        {
            // The flag is set before the calls, so a change event raised during registration
            // cannot start a second registration.
            if (_controller.IsHubConnected && !_isRegistered)
            {
                _isRegistered = true;
                _controller.RegisterDataSource(_cloud9DataSourceParameter);
                _controller.CreateInitialPriority(_defaultPriorityParameter);
            }
        }

        private void UpdateStatus()
        {
            // True when the controller reports at least one attached device.
            IsConnected = _controller.GetAttachedBusylightDeviceList().Any();
            IsHub       = _controller.IsHubConnected;

            ShortStatus = !IsConnected ? "Not Connected" : "Connected";
            Status      = !IsConnected ? "Busylight not Connected" : "Busylight Connected";
        }

        private bool _isConnected;

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        #region IsHub

        private bool _isHub;

        public bool IsHub
        {
            get => _isHub;
            set => SetProperty(ref _isHub, value);
        }

        #endregion

        #region ShortStatus

        private string _shortStatus;

        public string ShortStatus
        {
            get => _shortStatus;
            set => SetProperty(ref _shortStatus, value);
        }

        #endregion

        #region Status

        private string _status;

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        #endregion

        #region IBusyLightService Implementation

        private List<IConnection> _activeConnections;

        public void RefreshConnections(IList<IConnection> connections)
        {
            // Replaces the previous list completely and keeps only connections that report busy.
            // An empty input list turns the light back to green.
            _activeConnections = connections.Where(c => c.IsBusyOnBusylight()).ToList();
            SendLight(GetParameters());
        }

        public void RefreshDnd(bool globalDnd, bool pbxDnd, bool intercomDnd)
        {
            // One flag of the three is enough to count as busy.
            _isAnyDnd = globalDnd | pbxDnd | intercomDnd;
            SendLight(GetParameters());
        }

        public void Refresh()
        {
            SendLight(GetParameters());
        }

        public ICommand BusylightLinkCommand { get; }

        /// <summary>
        /// Drops the request silently when no device is attached.
        /// </summary>
        public void SendLight(BusyLightParameters parameters)
        {
            if (IsConnected)
            {
                _controller.Light(parameters.GetColorWithIntensity(), parameters.Event);
            }
        }

        private BusyLightParameters GetParameters()
        {
            var parameters = new BusyLightParameters {Intensity = Intensity};

            // Busy takes precedence: any busy connection or any DND flag gives full red and the
            // Busy event. Otherwise the result is full green and the Idle event.
            if (_activeConnections.Any() || _isAnyDnd)
            {
                parameters.Color = new BusylightColor
                {
                    BlueRgbValue  = 0,
                    GreenRgbValue = 0,
                    RedRgbValue   = 255
                };
                parameters.Event = BusyEvent;
            }
            else
            {
                parameters.Color = new BusylightColor
                {
                    BlueRgbValue  = 0,
                    GreenRgbValue = 255,
                    RedRgbValue   = 0
                };
                parameters.Event = IdleEvent;
            }

            return parameters;
        }

        #endregion
    }

    public class BusyLightParameters
    {
        public BusylightColor Color { get; set; }
        public string Event { get; set; }

        public int Intensity { get; set; }

        /// <summary>
        /// Scales each channel by Intensity/100, and the int cast truncates. For example, green 255
        /// at intensity 5 gives 255 × 0.05 = 12.75, which becomes 12.
        /// </summary>
        public BusylightColor GetColorWithIntensity()
        {
            return new BusylightColor
            {
                RedRgbValue = (int) (Color.RedRgbValue * (Intensity / 100.0)),
                GreenRgbValue = (int)(Color.GreenRgbValue * (Intensity / 100.0)),
                BlueRgbValue = (int)(Color.BlueRgbValue * (Intensity / 100.0))
            };
        }
    }
}
