/*
 * A System.Timers.Timer that also carries a caller-set string in DataString.
 */
namespace C9CallTypes.Pbx.Services.SipServices.Standard
{
    using System.Timers;

    public class DataTimer : Timer
    {
        public string DataString { get; set; }

        public DataTimer(double interval) : base(interval)
        {
        }
    }
}
