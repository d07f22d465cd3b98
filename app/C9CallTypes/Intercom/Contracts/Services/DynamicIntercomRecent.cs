/*
 * Models one recent dynamic intercom call as a BindableBase object holding its id, status, start
 * time and participating users. Alongside it sit plain DTO classes of the same shape, where each
 * user is reduced to an id, names, dialplan and a SIP flag. The properties are auto-properties, so
 * setting them raises no PropertyChanged.
 */
namespace C9CallTypes.Intercom.Contracts.Services
{
    using System;
    using System.Collections.Generic;
    using C9CallTypes.Intercom.Contracts.Services.UserService;
    using Prism.Mvvm;

    public class DynamicIntercomRecent : BindableBase
    {
        /// <summary>
        /// With no arguments, Id stays null, Status holds the enum default and CallStartTime is
        /// DateTime.MinValue; only Users starts as an empty list.
        /// </summary>
        public DynamicIntercomRecent()
        {
            this.Users = new List<IDynamicIntercomUser>();
        }

        /// <summary>
        /// Starts a record for a call in progress: Status is Ongoing and CallStartTime is the local
        /// clock at construction.
        /// </summary>
        public DynamicIntercomRecent(string id, IEnumerable<IDynamicIntercomUser> users)
        {
            this.Id = id;
            this.Status = DynamicIntercomRecentStatus.Ongoing;
            // Copies the users into a new list, so later changes to the caller's collection do not
            // reach this record; a null argument throws ArgumentNullException.
            this.Users = new List<IDynamicIntercomUser>(users);
            this.CallStartTime = DateTime.Now;
        }

        public string Id { get; set; }

        public DynamicIntercomRecentStatus Status { get; set; }

        public DateTime CallStartTime { get; set; }

        public IList<IDynamicIntercomUser> Users { get; set; }
    }

    public class DynamicIntercomRecentDTO
    {
        public DynamicIntercomRecentDTO()
        {
            this.Users = new List<DynamicIntercomRecentUserDTO>();
        }

        public string Id { get; set; }

        public DynamicIntercomRecentStatus Status { get; set; }

        public DateTime CallStartTime { get; set; }

        public List<DynamicIntercomRecentUserDTO> Users { get; set; }
    }

    public class DynamicIntercomRecentUserDTO
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public string FullName { get; set; }
        public string Dialplan { get; set; }
        public bool IsSipDynamicUser { get; set; }
    }
}
