/*
 * Checks the extension that turns a hub icon enum value into a description of icon type, colour
 * and size, the form the hub page objects compare against. The theory pairs sample icons with
 * their expected triple, and the facts cover muted naming, the None value and an out-of-range
 * value.
 */
using System;
using C9CloudHub.Contracts;
using DrameNix.Common.Automation;
using Xunit;

namespace C9AutomationTests
{
    /// <summary>
    /// How the hub page objects read an icon the client reports: type, colour and size from its name.
    /// </summary>
    public class HubIconTests
    {
        /// <summary>
        /// The last row shows that the type need not match the first word of the icon name: a large
        /// white speaker reads as SpeakerQuieter.
        /// </summary>
        [Theory]
        [InlineData(CloudHubSettings.Icon.Hoot_BLUE_SMALL_MUTE, VirtualCloudHubIconType.HootMuted, VirtualCloudHubIconColor.Blue, VirtualCloudHubIconSize.Small)]
        [InlineData(CloudHubSettings.Icon.Speaker_WHITE_SMALL, VirtualCloudHubIconType.Speaker, VirtualCloudHubIconColor.White, VirtualCloudHubIconSize.Small)]
        [InlineData(CloudHubSettings.Icon.Dialpad_BLUE_SMALL_MUTE, VirtualCloudHubIconType.DialPadMuted, VirtualCloudHubIconColor.Blue, VirtualCloudHubIconSize.Small)]
        [InlineData(CloudHubSettings.Icon.Speaker_WHITE_LARGE, VirtualCloudHubIconType.SpeakerQuieter, VirtualCloudHubIconColor.White, VirtualCloudHubIconSize.Large)]
        public void An_icon_reads_as_type_colour_and_size(CloudHubSettings.Icon icon, VirtualCloudHubIconType type, VirtualCloudHubIconColor color, VirtualCloudHubIconSize size)
        {
            var description = icon.ToVirtualCloudHubIconDescription();

            Assert.Equal((type, color, size), (description.IconType, description.IconColor, description.IconSize));
        }

        [Fact]
        public void A_muted_icon_is_named_muted_as_the_hub_page_checks_it()
        {
            // Only the enum's name is checked here, so any muted type must keep the Muted suffix
            // for the hub page check to recognise it.
            Assert.EndsWith("Muted", CloudHubSettings.Icon.Handset_WHITE_SMALL_MUTE.ToVirtualCloudHubIconDescription().IconType.ToString());
        }

        [Fact]
        public void None_needs_no_colour_or_size_and_an_unknown_name_is_refused()
        {
            Assert.Equal(VirtualCloudHubIconType.None, CloudHubSettings.Icon.None.ToVirtualCloudHubIconDescription().IconType);
            // -1 is outside the enum, and the conversion throws a plain Exception. Assert.Throws
            // needs that exact type and does not accept a subclass.
            Assert.Throws<Exception>(() => ((CloudHubSettings.Icon)(-1)).ToVirtualCloudHubIconDescription());
        }
    }
}
