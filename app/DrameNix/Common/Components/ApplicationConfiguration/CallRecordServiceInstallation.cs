/*
 * Records installation state as a nullable bool, so null stays distinct from false.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class CallRecordServiceInstallation
    {
        public bool? IsInstalled { get; set; }
    }
}
