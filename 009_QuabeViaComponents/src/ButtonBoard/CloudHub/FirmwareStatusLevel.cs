/*
 * Orders firmware status levels by value: None 0, Info 1, Warning 2, Alert 3.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public enum FirmwareStatusLevel
    {
        None,
        Info,
        Warning,
        Alert
    }
}
