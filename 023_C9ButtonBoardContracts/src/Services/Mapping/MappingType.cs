// Stands in for the kinds of key mapping that the button board code names.
namespace C9ButtonBoard.Contracts.Services.Mapping
{
    public enum MappingType
    {
        Empty,
        Function,
        GroupCode,
        Button,
        Intercom,
        Extension,
        Park,
        PbxExtension,
        PbxSpeedDial,
        CdtExtension,
        CdtSpeedDial,
        CdtSpeedDialBoxOn
    }
}
