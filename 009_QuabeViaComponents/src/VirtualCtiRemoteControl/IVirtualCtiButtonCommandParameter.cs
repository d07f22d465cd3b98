/*
 * Declares a read-only command parameter that pairs a reference number with a privacy flag.
 */
namespace QuabeVia.Components.VirtualCtiRemoteControl
{
    public interface IVirtualCtiButtonCommandParameter
    {
        string C9RefNumber { get; }
        bool PrivacyOn { get; }
    }
}
