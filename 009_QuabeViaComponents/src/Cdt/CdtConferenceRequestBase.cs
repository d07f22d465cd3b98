namespace QuabeVia.Components.Cdt
{
    public class CdtConferenceRequestBase : DrameNix.Common.DialPadState.CallConnections.ICdtRequest
    {
        public CdtConferenceRequestBase()
        {
            // Each request gets its id once at construction, so the id stays fixed for the life of
            // the object and can match a response to its request.
            RequestId = GenerateRequestId();
        }

        // Returns the request id
        public static string GenerateRequestId()
        {
            // "N" format gives 32 hex digits with no hyphens, so every id is "CDT_" plus 32
            // characters, 36 in all.
            return "CDT_" + System.Guid.NewGuid().ToString("N");
        }

        // Implement interface ICdtRequest
        public string RequestId { get; }

        public CdtInstantMessageService.CdtConferenceAction ConferenceAction { get; set; }

        // For ChangeAction or TransferAction, ConferenceAction could be Change or Connect.
        public ICdtExtensionAppearanceModel LegOneModel { get; set; }
    }
}
