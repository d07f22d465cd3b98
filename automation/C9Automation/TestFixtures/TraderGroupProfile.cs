/*
 * Describes a trader group to create and turns it into a GroupView request, generating a name from
 * a new Guid when none was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Group;
using C9Automation.Tools;
using DrameNix.Common.Extensions;
using DrariRia;
using DrariRia.Dto;
using Item = DrariRia.Dto.Item;

namespace C9Automation.TestFixtures
{
    public class TraderGroupProfile : TestFixtureProfile<TraderGroup, TraderGroupProfile>
    {
        public TraderFirm Firm { get; private set; }
        public string Name { get; private set; }
        public List<TraderUser> Users { get; private set; }

        public override TestFixtureProfile<TraderGroup, TraderGroupProfile> Duplicate()
        {
            // Builds a fresh profile directly rather than through a base copy. A null user list
            // becomes an empty list in the copy, and a non-null one is copied into a new list.
            var duplicate = new TraderGroupProfile
            {
                Firm = this.Firm,
                Name = this.Name?.Duplicate(),
                Users = (this.Users ?? new List<TraderUser>()).ToList()
            };
            return duplicate;
        }

        public TraderGroupProfile InFirm(TraderFirm firm)
        {
            return SetParameter(profile => { profile.Firm = firm; });
        }

        public TraderGroupProfile WithName(string name)
        {
            return SetParameter(profile => { profile.Name = name; });
        }

        public GroupView ToGroupView()
        {
            // A new Guid is drawn on every call and is used only when Name is null.
            var guid = Guid.NewGuid();
            var groupView = new GroupView
            {
                GroupName = this.Name ?? GenerateGroupName(guid)
            };
            // UserIds stays unset when there are no users; otherwise each user id is narrowed to
            // int.
            if (this.Users != null && this.Users.Any())
            {
                groupView.UserIds = this.Users.Select(u => (int)u.Id).ToList();
            }
            return groupView;
        }

        public static string GenerateGroupName(Guid guid)
        {
            return guid.ToLetterString().Capitalize();
        }

    }
}
