using DrameNix.Common.Models;

namespace DrameNix.Common.Components.UserPreferences
{
    /// <summary>
    /// How a recording setting starts: fixed on, or a starting state the user can toggle.
    /// </summary>
    public enum RecordingOptions { AlwaysOn, InitiallyOff, InitiallyOn }

    /// <summary>
    /// None is the default when a save is not tied to a particular area.
    /// </summary>
    public enum SaveTarget { None, ButtonBoard, BroadcastGroups,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        Persisted, Memory }

}
