/*
 * Data shapes for a presence reply: a version string and an array of per-user entries with names,
 * login state, last login IP and trader version. Login and logout times are nullable, so an absent
 * time stays null.
 */
using System;

namespace C9Automation.Models
{
    public class PresenceResponse
    {
        public string Version { get; set; }
        public UserPresenceResponse[] Users { get; set; }
    }

    public class UserPresenceResponse
    {
        public int UserId { get; set; }
        public string Username { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public DateTime? LastLoginTime { get; set; }
        public DateTime? LastLogoutTime { get; set; }
        public bool LoggedIn { get; set; }
        public string LastLoginIp { get; set; }
        public string TraderVersion { get; set; }
    }
}
