/*
 * Holds fixed user-facing message texts, as string constants, for failed barge, shared-line
 * resume, conference, transfer, dialing and audio device actions.
 */
namespace C9CallTypes.Pbx.Services.CallManager
{
    public class ErrorMessages
    {
        /// <summary>
        /// Barge and resume refusals for when the user is already on the call or the call is
        /// private.
        /// </summary>
        public const string BargeAcceptFailureMessage = "Unable to barge. You are already a participant on this call.";
        public const string BargePrivacyFailureMessage = "Unable to barge. This call is set to private.";
        public const string SharedLineResumeFailureMessage = "Unable to resume. You are already a participant on this call.";

        /// <summary>
        /// Barge failures: call released, participant limit reached, participant not added, or a
        /// general failure.
        /// </summary>
        public const string BargeNoExistErrorMessage = "Unable to Barge, call has been released.";
        public const string BargeMaxParticipantErrorMessage = "Max participants reached.";
        public const string BargeUnableToAddParticipantErrorMessage = "Unable to add participant, please try again.";
        public const string BargeFailureErrorMessage = "Unable to barge.";

        /// <summary>
        /// Its text matches BargeMaxParticipantErrorMessage, so a change to one does not change the
        /// other.
        /// </summary>
        public const string ConferenceErrorMaxParticipant = "Max participants reached.";
        public const string ConferenceErrorResourceFail = "Resource unavaliable, check configuration.";
        public const string KeyNotActiveForCallType = "Participant of conference cannot add new parties to existing conference.";
        public const string BadOrEmptySipCallNumber = "Bad contact number, check configuration.";
        public const string InvalidTelephoneNumberErrorMessage = "Call cannot be completed, telephone number is not valid.";
        public const string LocalConferenceAutoHoldErrorMessage = "Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.";
        public const string ConferenceLeg2ErrorMessage = "Cannot make a conference, conference leg 2 in unexpected state.";
        /// <summary>
        /// Prompts to finish a pending conference or transfer before another call action.
        /// </summary>
        public const string CompleteConferenceErrorMessage = "Please complete the Conference before continuing";
        public const string CompleteTransferErrorMessage = "Please complete the Transfer before continuing";

        /// <summary>
        /// General unavailability messages, one of them for the selected audio device.
        /// </summary>
        public const string TemporarilyNotAvailable = "Temporarily not available.";
        public const string DeviceNotAvailable = "The selected audio device is not available.";
    }
}
