/*
 * Mutable holder implementing IBtnInfo for one button. It carries the button's number and label,
 * the person behind it (username, names, email, work and mobile numbers), a speaker position,
 * do-not-disturb and peer-to-peer flags and a call-receive state string. It has no behavior beyond
 * its auto-properties.
 */
namespace DrameNix.Common.Models.Groups
{
    public class BtnInfo : IBtnInfo
    {
        // Defaults
        public BtnInfo()
        {
        }

        // Setters
        public int Id { get; set; }
        public int ButtonNumber { get; set; }
        public string ButtonLabel { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Work { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public int SpeakerPosition { get; set; }
        public bool DoNotDisturb { get; set; }
        public bool PeerToPeer { get; set; }
        public string ReceiveCallState { get; set; }
    }
}
