/*
 * Describes a TV audio connection for a firm and the list of users who subscribe to it. Subscriber
 * lists are replaced or extended through SetParameter. The profile turns into a non-multicast
 * connection request and into a Blank layout item carrying the button's id.
 */
using System.Collections.Generic;
using System.Linq;
using DrariRia.Dto;
using DrameNix.Common.Extensions;
using Item = DrariRia.Dto.Item;

namespace C9Automation.TestFixtures
{
    public class TraderTvAudioProfile : TestFixtureProfileOnPageWithButton<TraderTvAudio, TraderTvAudioProfile>
    {
        public List<TraderUsers> UserRefs { get; set; } = new List<TraderUsers>();

        public TraderFirm Firm { get; set; }

        /// <summary>
        /// The subscriber references are appended to the list of the copy that base.Duplicate
        /// returns.
        /// </summary>
        public override TestFixtureProfile<TraderTvAudio, TraderTvAudioProfile> Duplicate()
        {
            var cloned = (TraderTvAudioProfile) base.Duplicate();
            cloned.Firm = Firm;
            cloned.UserRefs.AddRange(UserRefs);
            return cloned;
        }

        /// <summary>
        /// Replaces the whole subscriber list, unlike AlsoWithSubscribers, which only adds.
        /// </summary>
        public TraderTvAudioProfile WithSubscribers(params TraderUsers[] subscribers)
        {
            return SetParameter(profile =>
            {
                profile.UserRefs.Clear();
                profile.UserRefs.AddRange(subscribers);
            });
        }
        /// <summary>
        /// Except drops subscribers already in the list and repeats within the arguments: with [A]
        /// present, passing A, B, B adds B once.
        /// </summary>
        public TraderTvAudioProfile AlsoWithSubscribers(params TraderUsers[] subscribers)
        {
            return SetParameter(profile => 
                profile.UserRefs.AddRange(subscribers.Except(profile.UserRefs)));
        }

        /// <summary>
        /// Firm must be set, since its Id is read directly. The maximum SFU users per region map
        /// gets a single entry.
        /// </summary>
        public NewNonMulticastTVAudioConnection ToNewNonMulticastTvAudioConnection()
        {
            var result = new NewNonMulticastTVAudioConnection
            {
                FirmId = Firm.Id,
                ButtonLabel = ButtonLabel,
                SfuMode = "GEOIP"
            };
            result.MaxSfuUsersPerRegion.Add("us-east-1", 100);
            return result;
        }

        internal override Item ToItem(string itemId)
        {
            // The program's page layout saves a TV audio item as Blank with the button's id
            // (PaginationService.ConvertItemToType has no other type for it).
            return new Item
            {
                Type = ItemType.Blank,
                ItemId = itemId
            };
        }
    }
}
