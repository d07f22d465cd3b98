/*
 * Lists the registration states of the extensions: offline, partial, online, and all unassigned.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Services
{
    public enum CdtRegistrationStatus
    {
        Offline,

        Partial,

        Online,

        AllUnassigned
    }
}
