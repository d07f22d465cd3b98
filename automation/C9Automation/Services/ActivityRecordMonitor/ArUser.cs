/*
 * One parsed users entry: name, numeric id and mic flag.
 */
namespace C9Automation.Services.ActivityRecordMonitor
{
    public class ArUser
    {
        public int Id { get; set; }
        public string LastName { get; set; }
        public bool MicOn { get; set; }
    }
}
