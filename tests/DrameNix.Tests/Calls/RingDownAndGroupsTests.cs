using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Group;
using C9CallTypes.Group.Services;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.RingDown.Connection;
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using MineTra.Contracts;
using BroadcastGroup = DrariRia.Dto.BroadcastGroup;
using BroadcastGroups = DrariRia.Dto.BroadcastGroups;
using Xunit;

namespace DrameNix.Tests.Calls
{
    public class RingDownAndGroupsTests
    {
        // A ring-down answered from the toast and answered again on the same device stays the
        // line's connection, so hanging up releases it.
        [Fact]
        public void ARingDownAnsweredTwiceOnItsDeviceIsStillReleasedByHangingUp()
        {
            var store = new ConnectionStore();
            var devices = Fake.Of<IAudioDeviceManager>((n, a) => n switch
            {
                "GetTargetDevice" => AudioDeviceTarget.LeftHandset, "get_PreSelectedDevice" => AudioDeviceTarget.None, _ => null
            });
            var prefs = Fake.Of<IUserPreferenceCacheService>((n, a) => n switch
            {
                "get_General" => new General(), "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx(), _ => null
            });
            var strategy = new RingDownConnectionStrategy(store, devices, prefs);
            var line = Fake.Of<IRingDownViewModel>((n, a) => n switch { "get_C9RefNum" => "rd1", "get_CallType" => CallType.RingDown, _ => null });

            var answered = strategy.Execute(new RingDownConnectionRequest(InvokeSource.User, devices, line, RingDownInvokeMode.AutoAnswer, null, false));
            strategy.Execute(new RingDownConnectionRequest(InvokeSource.User, devices, line, RingDownInvokeMode.AutoAnswer, null, false));
            var hungUp = strategy.Execute(new RingDownConnectionRequest(InvokeSource.Ui, devices, line, RingDownInvokeMode.ReleaseCall, null, false));

            Assert.Same(answered.ToConnect, hungUp.ToRelease.Single());
            Assert.Empty(store.GetAllConnections());
        }

        // A group switched to momentary through its context menu, once saved, stays momentary when
        // the groups are set up again from the preferences.
        [Fact]
        public void AGroupSwitchedToMomentaryStaysMomentaryWhenTheGroupsAreSetUpAgain()
        {
            var gbtn = new BroadcastGroups();
            gbtn.Groups.Add(new BroadcastGroup { GroupRef = "G1", Label = "Desk", IsLatching = true });
            var prefs = Fake.Of<IUserPreferenceCacheService>((n, a) =>
            {
                if (n == "set_Gbtn") gbtn = (BroadcastGroups)a[0];
                return n switch { "get_Gbtn" => gbtn, "get_General" => new General(), "get_Pbx" => new DrameNix.Common.Components.UserPreferences.Pbx(), _ => null };
            });
            var buttonStore = Fake.Of<IButtonStore>((n, a) => n == "get_Buttons" ? new List<IButtonDialPadItem>() : null);
            var protobuf = Fake.Of<IProtobufService>((n, a) => n == "PutAsync" ? Task.FromResult(new StatusResponse<BroadcastGroup> { Status = 200 }) : null);
            var store = Fake.Build<GroupStore>(prefs, buttonStore, protobuf);
            store.SetupBroadcastGroups();
            var group = (GroupModel)store.Groups[0];

            group.ToggleIsLatchingCommand.Execute(null);
            store.SetupBroadcastGroups();

            Assert.False(group.IsLatching);
        }

        // Closing the unsaved-changes dialog of the groups page without an answer keeps the page
        // and its edits.
        [Fact]
        public void ClosingTheUnsavedChangesDialogWithoutAnAnswerKeepsTheGroupsPage()
        {
            var page = Fake.Build<GroupsViewModel>();
            page.IsDirty = true;

            Assert.False(page.OnUnloaded());
        }

        // Saving the groups page before the user info is known leaves saving allowed, so a later
        // save can still persist the groups.
        [Fact]
        public void SavingTheGroupsPageWithoutUserInfoStillAllowsALaterSave()
        {
            var page = Fake.Build<GroupsViewModel>();

            page.SaveCommand.Execute(null);

            Assert.True(page.AllowSaving);
        }
    }
}
