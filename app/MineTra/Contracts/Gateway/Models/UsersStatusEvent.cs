/*
 * Carries a response with its reference string and the status entries for users.
 */
using System.Runtime.Serialization;
namespace MineTra.Contracts.Gateway.Models
{
    [DataContract]
    public class UsersStatusEvent
    {
        /// <summary>
        /// Ref and Rsp map to the short keys "ref" and "rsp" through their data member names.
        /// </summary>
        [DataMember(Name = "ref")]
        public string Ref { get; set; }

        [DataMember(Name = "rsp")]
        public UsersStatus[] Rsp { get; set; }        
    }
}
