/*
 * Models a dynamic intercom user for display and search, built from a DynamicIntercomUserDto and
 * converted back to one. Several setters derive other values: first and last name rebuild
 * FullName, group names rebuild the bracketed Groups text, and Status stamps or clears
 * StatusUpdatedTime, with changes raised through BindableBase. SetupPhoneNumber fills a missing
 * phone number from the dial plan and SBC IP, and IsSelectable decides whether the user can be
 * picked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;
using Prism.Mvvm;

namespace C9CallTypes.Intercom.Services.UserService
{
    public class DynamicIntercomUser : BindableBase, IDynamicIntercomUser
    {
        private DynamicIntercomUserStatus _status;

        private string _firstName;

        private string _lastName;

        private IList<string> _groupNames;

        private string _groups;

        private string _fullName;

        private string _userVersion;

        private string _email;

        public DynamicIntercomUser()
        { }

        public DynamicIntercomUser(DynamicIntercomUserDto dto)
        {
            // Values go through the property setters, so Email is lowercased, FullName and Groups
            // are derived, and StatusUpdatedTime is set from Status rather than copied from the
            // DTO.
            Id                = dto.Id;
            UserId            = dto.UserId;
            UserName          = dto.UserName;
            Email             = dto.Email;
            FirstName         = dto.FirstName;
            LastName          = dto.LastName;
            PhoneNumber       = dto.PhoneNumber;
            GroupNames        = dto.GroupNames;
            Status            = dto.Status;
            IsSipDynamicUser  = dto.IsSipDynamicUser;
            DialPlanRegion    = dto.DialPlanRegion;
            DialPlan          = dto.DialPlan;
            SbcIp             = dto.SbcIp;
            SbcAddress        = dto.SbcAddress;
            SocketId          = dto.SocketId;
            UserVersion       = dto.UserVersion;
        }

        public int Id { get; set; }

        public int UserId { get; set; }

        public string UserName { get; set; }

        public string Email
        {
            get => _email;
            // The address is lowercased with the invariant culture, so the result does not depend
            // on the current culture. A null value stays null.
            set => _email = value?.ToLower(CultureInfo.InvariantCulture);
        }

        public DateTime? StatusUpdatedTime { get; set; }

        public string FullName
        {
            get => _fullName;
            set => SetProperty(ref _fullName, value);
        }

        public string PhoneNumber { get; set; }

        public string FirstName
        {
            get => _firstName;
            set
            {
                SetProperty(ref _firstName, value);
                // Concatenation treats null as empty, so with only a first name set FullName ends
                // in a space until LastName is assigned. With both names null it is a single
                // space.
                FullName = FirstName + " " + LastName;
            }
        }

        public string LastName
        { 
            get => _lastName;
            set
            {
                SetProperty(ref _lastName, value);
                FullName = FirstName + " " + LastName;
            }
        }

        public IList<string> GroupNames
        {
            get => _groupNames;
            set
            {
                // Groups is rebuilt only when a different list reference is assigned. For example,
                // Ops and Desk give "(Ops, Desk)", and an empty list gives an empty string.
                if (SetProperty(ref _groupNames, value))
                {
                    Groups = _groupNames.Any() ? "(" + string.Join(", ", _groupNames) + ")" : string.Empty;
                }
            }
        }

        public string Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        public DynamicIntercomUserStatus Status
        {
            get => _status;

            set
            {
                // The timestamp is reset on every assignment, even one that leaves Status
                // unchanged, since the SetProperty result is not checked. It uses local time and
                // is cleared for Unavailable and DoNotDisturb.
                SetProperty(ref _status, value);

                if (_status == DynamicIntercomUserStatus.Unavailable || _status == DynamicIntercomUserStatus.DoNotDisturb)
                {
                    StatusUpdatedTime = null;
                }
                else
                {
                    StatusUpdatedTime = DateTime.Now;
                }
            }
        }

        public bool IsSipDynamicUser { get; set; }

        public string DialPlanRegion { get; set; }

        public string DialPlan { get; set; }

        public string SbcIp { get; set; }

        public string SbcAddress { get; set; }

        public string SocketId { get; set; }

        public void SetupPhoneNumber()
        {
            if (string.IsNullOrEmpty(PhoneNumber))
            {
                // The number is filled only when it is empty. With DialPlan 2040 and no SbcIp it
                // becomes 2040, and with an SbcIp it becomes 2040@ followed by that SbcIp.
                PhoneNumber = string.IsNullOrEmpty(SbcIp) ? DialPlan : $"{DialPlan}@{SbcIp}";
            }
        }

        public int SortPriority => 7;

        public string ResultHeader => FullName;

        /// <summary>
        /// SIP dynamic users can always be selected, while other users can be selected only when
        /// Available or InCall.
        /// </summary>
        public bool IsSelectable => IsSipDynamicUser || Status == DynamicIntercomUserStatus.Available || Status == DynamicIntercomUserStatus.InCall;

        public ICallHistoryEntry FromHistoryEntry { get; set; }

        public string UserVersion
        {
            get => _userVersion;
            set => SetProperty(ref _userVersion, value);
        }

        public DynamicIntercomUserDto ToDto()
        {
            // FullName, Groups, StatusUpdatedTime and FromHistoryEntry are not copied, and the DTO
            // constructor derives the first three again.
            return new DynamicIntercomUserDto
            {
                Id               = Id,
                UserId           = UserId,
                UserName         = UserName,
                Email            = Email,
                FirstName        = FirstName,
                LastName         = LastName,
                PhoneNumber      = PhoneNumber,
                GroupNames       = GroupNames,
                Status           = Status,
                IsSipDynamicUser = IsSipDynamicUser,
                DialPlanRegion   = DialPlanRegion,
                DialPlan         = DialPlan,
                SbcIp            = SbcIp,
                SbcAddress       = SbcAddress,
                SocketId         = SocketId,
                UserVersion      = UserVersion
            };
        }
    }
}
