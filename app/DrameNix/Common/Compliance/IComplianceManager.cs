/*
 * Compliance manager exposing a single LogOn call.
 */
namespace DrameNix.Common.Compliance
{
    public interface IComplianceManager
    {
        void LogOn();
    }
}
