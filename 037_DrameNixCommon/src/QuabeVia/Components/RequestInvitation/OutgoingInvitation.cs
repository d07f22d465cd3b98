/*
 * A settable property bag holding the sender group's id, name and label, the target firm, group
 * and label, a UserInfo, a VcType string and an IPage. Nothing validates or links these values.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.RequestInvitation;

public class OutgoingInvitation
{
    public bool IsInternal { get; set; }
    public UserInfo UserInfo { get; set; }
    public string FromGroupName { get; set; }
    public string FromLabel { get; set; }
    public int ToFirmId { get; set; }
    public int ToGroupId { get; set; }
    public string ToLabel { get; set; }
    public string VcType { get; set; }
    public IPage Page { get; set; }
    public int FromGroupId { get; set; }
}
