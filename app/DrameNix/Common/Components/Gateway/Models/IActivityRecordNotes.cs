/*
 * Declares seventeen settable string properties. Most names are camelCase, but the last two start
 * with a capital, which matters to any serializer that keeps property names as written.
 */
namespace DrameNix.Common.Components.Gateway.Models
{
    public interface IActivityRecordNotes
    {
        string cr { get; set; }
        string crEvent { get; set; }
        string ucId { get; set; }
        string usId { get; set; }
        string rOpt { get; set; }
        string ts { get; set; }
        string tsNow { get; set; }
        string iFace { get; set; }
        string ver { get; set; }
        string connectedNumbers { get; set; }
        string farEndContactName { get; set; }
        string myNumber { get; set; }
        string extLine { get; set; }
        string file { get; set; }
        string storedContact { get; set; }
        string FarEndFirmName { get; set; }
        string FarEndGroupName { get; set; }
    }
}
