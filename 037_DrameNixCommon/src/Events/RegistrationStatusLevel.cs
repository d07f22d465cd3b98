/*
 * Outcome of a registration, from complete failure through success to unregistered.
 */
namespace DrameNix.Common.Events {
    public enum RegistrationStatusLevel {
        CompleteFailure,
        Success,
        SuccessWithDivertConflict,
        Unregistered
    }
}
