/*
 * Intercom invitation record with lowercase status words and a helper that builds the default
 * peer-to-peer invite text.
 */
namespace DrameNix.Common.Models.Groups
{
    public class IntercomInvite
    {
        public const string Accepted = "accepted";
        public const string Invited = "invited";
        public const string Rejected = "rejected";

        public int Id { get; set; }

        public int VcInst { get; set; }

        public string CreatedDate { get; set; }

        public string ButtonLabel { get; set; }

        public string C9RefNum { get; set; }

        public string CreatedByFirst { get; set; }

        public string CreatedByLast { get; set; }

        public int VcId { get; set; }

        /// <summary>
        /// Joins the names with one space; a null part concatenates as empty, so ("Ann", null)
        /// gives "Ann ".
        /// </summary>
        public static string P2PDefaultInvitePattern(string senderFirst, string senderLast)
        {
            return senderFirst + " " + senderLast;
        }
    }
}
