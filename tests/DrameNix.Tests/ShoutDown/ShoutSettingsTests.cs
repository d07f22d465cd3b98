/*
 * Checks that saving ShoutListenOnlySettings with a blank label and Float set sends a
 * userButtonArr whose ButtonLabel is null. The ShoutDownViewModel must keep its own label, "Desk".
 * The IProtobufService answers every call with status 200 and records the call's second argument
 * as the sent array.
 */
using System.Threading.Tasks;
using C9CallTypes.ShoutDown;
using C9CallTypes.ShoutDown.AdvancedSettings;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using DrariRia.Dto;
using Prism.Events;
using Xunit;

namespace DrameNix.Tests.ShoutDown
{
    public class ShoutSettingsTests
    {
        [Fact]
        public async Task Saving_a_float_change_with_a_blank_label_keeps_the_button_label()
        {
            userButtonArr sent = null;
            var server = Fake.Of<IProtobufService>((name, args) =>
            {
                // Every call overwrites sent, so the assertions see the last request.
                sent = (userButtonArr)args[1];
                return Task.FromResult(new StatusResponse<userButtonArrList> { Status = 200 });
            });
            var preferences = Fake.Of<IUserPreferenceCacheService>((name, args) => name == "get_AudioSpkr" ? new AudioSpkr() : null);
            var shout = Fake.Build<ShoutDownViewModel>(server, preferences, new EventAggregator());
            shout.InitializeUserInterface(new UserInfo(), new ButtonArr { C9RefNum = "sd1", ButtonLabel = "Desk", ListenOnly = true });
            // A label made of a single space counts as blank.
            var settings = new ShoutListenOnlySettings(shout) { Label = " ", Float = true };

            await settings.Save();

            Assert.Null(sent.ButtonLabel);
            Assert.Equal("Desk", shout.ButtonLabel);
        }
    }
}
