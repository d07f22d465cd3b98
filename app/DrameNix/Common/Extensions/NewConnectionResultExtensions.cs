/*
 * Builds a Connection with InviteId -1 from a NewConnectionResult and a button label.
 */
using DrameNix.Common.Models.Groups;

namespace DrameNix.Common.Extensions
{
  public static class NewConnectionResultExtensions
  {
    public static Connection MapForPendingButton(this NewConnectionResult obj, string buttonLabel)
    {
      // NearEnd is read without a null check, and FeFirmName also comes from it; a missing FarEnd
      // gives the group name "No counterparty" and group id -1.
      return new Connection
      {
        InviteId = -1,
        ButtonLabel = buttonLabel,
        C9RefNum = obj.C9RefNum,
        GroupName = obj.NearEnd.GroupName,
        FirmName = obj.NearEnd.NeFirmName,
        FeFirmName = obj.NearEnd.FeFirmName,
        FeGroupName = obj.FarEnd?.GroupName ?? "No counterparty",
        GroupId = obj.NearEnd.GroupId,
        FeGroupId = obj.FarEnd?.GroupId ?? -1,
        VcInstId = obj.NearEnd.VcInstId,
        VcId = obj.VcId
      };
    }
  }
}
