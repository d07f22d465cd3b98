/*
 * Names CDT registration states: offline, partial, online and all unassigned.
 */
namespace QuabeVia.Components.Cdt
{
    public enum CdtRegistrationStatus
    {
        Offline,
        Partial,
        Online,
        AllUnassigned
    }
}
