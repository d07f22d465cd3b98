/*
 * Covers two PBX machines. The notification icon must pass each of its three flags through
 * unchanged in all eight combinations. For the call transition table, the test counts how many
 * activity records a transition sends through the supplied F# callback. A from-state and
 * transition pair missing from the table must leave the state unchanged and send nothing.
 */
using System;
using System.Collections.Generic;
using C9StateMachine;
using Microsoft.FSharp.Core;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class PbxStateMachineTests
    {
        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, false, false)]
        [InlineData(false, true, false)]
        [InlineData(false, false, true)]
        [InlineData(true, true, false)]
        [InlineData(true, false, true)]
        [InlineData(false, true, true)]
        [InlineData(true, true, true)]
        public void NotificationIconShowsEachFlag(bool history, bool voicemail, bool divert)
        {
            IPbxIconState icon = new PbxNotificationStateMachine().GetState(history, voicemail, divert);

            Assert.Equal((history, voicemail, divert), (icon.IsActive, icon.HasVoicemail, icon.IsDivert));
        }

        [Theory]
        [InlineData("Idle", "Initiated", "Active", 1)]
        [InlineData("Idle", "AcceptRemoteHold", "Active", 0)]
        [InlineData("Active", "OnHold", "Hold", 1)]
        [InlineData("Active", "UserRelease", "Idle", 1)]
        [InlineData("Active", "Initiated", "Active", 0)]   // not in the table: unchanged, nothing sent
        public void CallStateSendsTheActivityRecordOnItsTransitions(string from, string transition, string to, int sent)
        {
            var records = new List<DfaActivityRecord>();
            // The callback stores every activity record it receives so the count can be checked,
            // and returns null as the F# Unit.
            var send = FSharpFuncInterop.FSharpFuncUtil.ToFSharpFunc(new Func<DfaActivityRecord, Unit>(ar => { records.Add(ar); return null; }));
            var ar = new DfaActivityRecord("start", "Initiated", "f.wav", "u1", "t", "far", "100", false, "200", "300", 1);

            // The from state and the transition are PbxState and Transition cases looked up by
            // name through reflection. The result is compared through ToString, so the expected
            // state is written as its case name.
            var next = PbxTransitionTable.NextState((PbxState)typeof(PbxState).GetProperty(from).GetValue(null), (Transition)typeof(Transition).GetProperty(transition).GetValue(null), send, ar);

            Assert.Equal(to, next.ToString());
            // Reaching a state does not imply a send. Idle with AcceptRemoteHold reaches Active
            // and sends no record, while Idle with Initiated reaches Active and sends one.
            Assert.Equal(sent, records.Count);
        }
    }
}
