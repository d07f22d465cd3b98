/*
 * Identifies a participant's link to a conference: the conference Pid, own Pid and conference
 * socket are fixed at construction, while SfuSocketId and Message can be changed later.
 */
namespace DrameNix.Contracts
{
    using MineTra.Contracts.Gateway.Models;

    public class SfuInfo
    {
        public string ConfPid { get; }
        public string MePid { get; }
        public string ConfSocketId { get; }
        public bool ConnectedAsFarend { get; }
        public string SfuSocketId { get; set; }
        public InstantMessage Message { get; set; }

        #region Constructor
        /// <summary>
        /// SfuSocketId defaults to an empty string rather than null, ConnectedAsFarend defaults to
        /// false, and Message starts as null.
        /// </summary>
        public SfuInfo(string confPid, string confSocketId, string mePid, string sfuSocketId = "", bool connectedAsFarend = false)
        {
            ConfPid = confPid;
            ConfSocketId = confSocketId;
            MePid = mePid;
            ConnectedAsFarend = connectedAsFarend;
            SfuSocketId = sfuSocketId;
            Message = null;
        }
        #endregion Constructor
    }
}
