/*
 * Serializable record of Id, VcInstId and AllowFloat, all set by the constructor; a data contract
 * serializer writes only the DataMember properties.
 */
using System.Runtime.Serialization;

namespace DrameNix.Common.DialPadState
{
    [DataContract]
    public class CachedDialPadItem
    {
        public CachedDialPadItem(string id, int vcInstId, bool allowFloat)
        {
            Id = id;
            VcInstId = vcInstId;
            AllowFloat = allowFloat;
        }
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public int VcInstId { get; set; }

        [DataMember]
        public bool AllowFloat { get; set; }
    }
}
