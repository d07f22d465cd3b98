// Stands in for the Kuando Busylight SDK, with only what the parts call: it finds no light and no
// hub, so its events never fire and lighting and registering do nothing.
using System;
using System.Collections.Generic;

namespace Busylight
{
    public class KuandoSDK
    {
        public KuandoSDK(bool hubMode, string sourceName)
        {
        }

        public event Action OnBusylightChanged;

        public event Action OnHubModeChanged;

        public event Action<string> OnKuandoHubChanged;

        public event Action<bool> KuandoBoxActivityDetected;

        public bool IsHubConnected => false;

        public IEnumerable<object> GetAttachedBusylightDeviceList()
        {
            return Array.Empty<object>();
        }

        public void Light(BusylightColor color, string eventName)
        {
        }

        public void RegisterDataSource(BusylightHubDataSourceParameter parameter)
        {
        }

        public void CreateInitialPriority(BusylightHubPriorityParameter parameter)
        {
        }

        public void Logout()
        {
        }
    }

    public class BusylightColor
    {
        public int RedRgbValue { get; set; }

        public int GreenRgbValue { get; set; }

        public int BlueRgbValue { get; set; }
    }

    public class BusylightEventType
    {
        public bool IsAlertPriority { get; set; }

        public List<string> EventNames { get; set; }
    }

    public class BusylightHubDataSourceParameter
    {
        public string DataSourceName { get; set; }

        public Dictionary<string, BusylightEventType> eventnames { get; set; }
    }

    public class BusylightHubPriorityParameter
    {
        public bool enabled { get; set; }

        public bool IsAlertPriority { get; set; }

        public string sender { get; set; }

        public string eventtype { get; set; }

        public List<string> eventnames { get; set; }
    }
}
