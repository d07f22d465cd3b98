/*
 * Runs the automation library's non-HTTP jobs on fixed input. These cover deriving the portal URL
 * from a hyphenated rest host, reading dial-tone connections and v1.1 call records from JSON,
 * placing a new item in a trader layout, and building fixture profiles for intercoms and off-net
 * users. Each test builds its input inline, and nothing is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis.CallDataApi.Domain;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.Configuration;
using C9Automation.ConfigurationManagement;
using C9Automation.TestFixtures;
using DrariRia.Dto;
using Newtonsoft.Json;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// The automation library's environment, connection, layout and fixture profile jobs on plain input.
    /// </summary>
    public class EnvironmentConnectionAndFixtureTests
    {
        [Fact]
        public void The_portal_is_derived_from_a_rest_host_with_a_hyphen()
        {
            // The rest-to-portal swap keeps the hyphen, so rest-qa2 becomes portal-qa2.
            var service = new AutomationEnvironmentService("-r https://rest-qa2.tradevoice.example", UserSetType.Cdt);

            Assert.Equal(new Uri("https://portal-qa2.tradevoice.example"), service.BuildPortalUrl());
        }

        [Fact]
        public void A_dial_tone_connection_without_a_creation_date_or_line_is_read()
        {
            // The list is read as the base Connection type, and connectionType "dialtone" must
            // yield a CloudDialToneConnection, or the cast throws. Null createdOn and lineId must
            // be accepted and read as null.
            var connection = (CloudDialToneConnection)JsonConvert.DeserializeObject<List<Connection>>(
                "[{\"connectionType\":\"dialtone\",\"createdOn\":null,\"lineId\":null,\"displayName\":\"Desk\"}]").Single();

            Assert.Equal("Desk", connection.DisplayName);
            Assert.Null(connection.CreatedOn);
            Assert.Null(connection.LineId);
        }

        [Fact]
        public void A_dial_tone_connection_with_an_id_and_an_update_time_is_read()
        {
            // A numeric connectionId and an ISO update time must be read without error alongside
            // the display name.
            var connection = (CloudDialToneConnection)JsonConvert.DeserializeObject<List<Connection>>(
                "[{\"connectionType\":\"dialtone\",\"connectionId\":12,\"lastUpdated\":\"2024-05-01T10:00:00Z\",\"displayName\":\"Desk\"}]").Single();

            Assert.Equal("Desk", connection.DisplayName);
        }

        [Fact]
        public void A_v11_call_record_keeps_the_connected_numbers_of_its_far_end_active_users()
        {
            var page = JsonConvert.DeserializeObject<CallRecordsPageV11>(
                "{\"version\":\"1.1\",\"callRecords\":[{\"farEnd\":{\"farEndActiveUsers\":[{\"farEndName\":\"Bob\",\"connectedNumbers\":\"+442079460000\"}]}}]}");

            // connectedNumbers is kept as one string on each far-end active user.
            Assert.Equal("+442079460000", page.CallRecords.Single().FarEnd.FarEndActiveUsers.Single().ConnectedNumbers);
        }

        [Fact]
        public void An_item_added_after_a_full_page_fills_the_next_page_empty_slot()
        {
            // The first page holds 16 buttons and so counts as full. The second page holds 16
            // blank slots.
            var full = new Page();
            full.Items.Add(Enumerable.Range(0, 16).Select(i => new Item { Type = ItemType.Button, ItemId = "b" + i }));
            var padded = new Page();
            padded.Items.Add(Enumerable.Range(0, 16).Select(i => new Item { Type = ItemType.Blank }));
            var userPages = new UserPages();
            userPages.Pages.Add(new[] { full, padded });

            // AddItems passes over the full page and places the item on the next page.
            new TraderLayout(userPages).AddItems(new Item { Type = ItemType.Button, ItemId = "new" });

            // The new item replaces the first blank slot rather than being appended, so the count
            // stays at 16.
            Assert.Equal(16, padded.Items.Count);
            Assert.Equal("new", padded.Items[0].ItemId);
        }

        [Fact]
        public void An_intercom_profile_keeps_its_far_end_label_and_a_shared_profile_keeps_its_users()
        {
            // Users are given as cast ints. OnPage and WithGroups are then applied to the shared
            // profile.
            var shared = new TraderIntercomProfile().WithFarEndButtonLabel("Far").AlsoWithUsers((TraderUsers)1);

            Assert.Equal("Far", shared.OnPage(2).FarEndButtonLabel);
            // WithGroups sets the group references while the users added earlier remain.
            Assert.Equal(new[] { (TraderGroups)2 }, shared.WithGroups((TraderGroups)2).GroupRefs);
            Assert.Equal(new[] { (TraderUsers)1 }, shared.UserRefs);
        }

        [Fact]
        public void An_off_net_user_profile_asks_for_an_off_net_user()
        {
            // The profile chain ends in a UserDto. That DTO carries the off-net flag and the
            // off-net dial plan name.
            var user = new TraderUserProfile().InFirm(new TraderFirm(7)).AsOffnetUser().WithOffnetDialPlan("Plan A").ToUserDto();

            Assert.True(user.OffNet);
            Assert.Equal("Plan A", user.OffnetDialPlan);
        }
    }
}
