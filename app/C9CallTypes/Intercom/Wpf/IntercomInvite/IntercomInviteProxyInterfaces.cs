/*
 * Data shapes for the group lookup reply: a group holds an id, name, visibility flag and member
 * list; a member holds ids, names and an enabled flag.
 */
using System.Collections.Generic;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public class IntercomInviteGroup
{
    public int Id { get; set; }
    public string GroupName { get; set; }
    public bool VisibleInternal { get; set; }
    public List<IntercomInviteMember> Users { get; set; }
}

public class IntercomInviteMember
{
    public int UserId { get; set; }
    public string UserName { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool Enabled { get; set; }
}
