/*
 * Holds one participant's state in a gateway session, mostly as strings taken as they come from
 * the gateway. ToString lists every property that is set by reflection, so a property added to the
 * class shows up in logs without further change. The debugger display shows only the name, mic,
 * headset and id.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace MineTra.Contracts.Gateway.Models
{
    [DebuggerDisplay("Uname={Uname}, Mic={Mic}, Hdst={Hdst}, Id={Id}")]
    public class Session
    {
        /// <summary>
        /// Each property is read twice, once for the null test and once for the text. The bool and
        /// int properties are never null, so they are always listed; with nothing else set, the
        /// result is "BoxOn=False, Uid=0, BeepLvl=0, CType=0".
        /// </summary>
        public override string ToString()
        {
            IEnumerable<string> attrs = from x in typeof(Session).GetProperties()
                                        where x.GetValue(this) != null
                                        select string.Format("{0}={1}", x.Name, x.GetValue(this));
            // Entries are joined with a comma and a space, in the order that GetProperties returns
            // them.
            return string.Join(", ", attrs);
        }

        public string Id { get; set; }
        public bool BoxOn { get; set; }
        public int Uid { get; set; }
        public string Ch { get; set; }
        public string Fname { get; set; }
        public string Gblmute { get; set; }
        public string Gid { get; set; }
        public string Mic { get; set; }
        public string Pid { get; set; }
        public string Pri { get; set; }
        public string SocketId { get; set; }
        public string FirstName { get; set; }
        public string Uname { get; set; }
        public string Unamef { get; set; }
        public string Remote { get; set; }
        public string Sig { get; set; }
        public string Hdst { get; set; }
        public string Dev { get; set; }
        public string BeepLocal { get; set; }
        public int BeepLvl { get; set; }
        public string Hold { get; set; }
        public string Cname { get; set; }
        public string Statusmsg { get; set; }
        public string Statustype { get; set; }
        public int CType { get; set; }
        public string CId { get; set; }
        public string Reg { get; set; }
        public string Est { get; set; }
        public string DialedNumber { get; set; }
        public string Mute { get; set; }
        public string FarendMute { get; set; }
        public string InConf { get; set; }
        public string Base { get; set; }
        public string Supervisor { get; set; }
        public string AUserInConf { get; set; }
        public string ConfId { get; set; }
        public string MeetingId { get; set; }
        public string UserInMeeting { get; set; }
        public string Rinfo { get; set; }
    }
}
