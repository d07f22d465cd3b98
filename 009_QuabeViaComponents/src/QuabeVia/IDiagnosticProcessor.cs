/*
 * Exposes a notification, carrying one boolean, that is raised when audio devices are refreshed.
 */
using System;

namespace QuabeVia
{
    public interface IDiagnosticProcessor
    {
        event Action<bool> AudioDeviceRefreshed;
    }
}
