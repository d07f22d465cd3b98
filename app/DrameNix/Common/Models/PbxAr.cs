/*
 * Immutable pair of a record-type tag and its event, both set only through the constructor.
 */
namespace DrameNix.Common.Models
{
    public class PbxAr
    {
        public PbxAr(string cr, string crEvent)
        {
            Cr = cr;
            CrEvent = crEvent;
        }

        public string Cr { get; }

        public string CrEvent { get; } //Ev  start/connect etc
    }
}
