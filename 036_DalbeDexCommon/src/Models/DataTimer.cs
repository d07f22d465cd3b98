/*
 * A System.Timers.Timer with an interval in milliseconds that also carries a settable string
 * payload.
 */
using System.Timers;

namespace DalbeDex.Common.Models
{
    public class DataTimer:Timer
    {
        public DataTimer(double interval) : base(interval)
        {
            
        }

        public string DataString  { get; set; }
    }
}
