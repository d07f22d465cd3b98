// Stands in for the conference type values that CallManager compares with the user's PBX
// preference (Pbx.ConferenceType, an int): 1 is the large conference, as the settings and the
// button board read it.
namespace C9CallTypes.Pbx.Services.CallManager
{
    public static class ConferenceType
    {
        public const int PbxLargeConference = 1;
    }
}
