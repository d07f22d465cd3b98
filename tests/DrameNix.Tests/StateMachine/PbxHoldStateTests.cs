/*
 * Checks that moving a PBX call through the transition table sets the hold flag on the resulting
 * connection state, with an activity-record sink that discards whatever it is given.
 */
using System;
using C9StateMachine;
using Microsoft.FSharp.Core;
using Xunit;

namespace DrameNix.Tests.StateMachine
{
    public class PbxHoldStateTests
    {
        // A PBX call put on hold shows as held; a large conference taken back from hold does not.
        [Theory]
        [InlineData("Active", "OnHold", true)]
        [InlineData("LargeConferenceHold", "Answered", false)]
        public void TheHoldStateFollowsTheCallIntoHoldAndBackIntoTheLargeConference(string from, string transition, bool held)
        {
            // NextState takes the record sender as an F# function. This one ignores its argument
            // and returns null, which is how the F# Unit value appears in C#.
            var send = FSharpFuncInterop.FSharpFuncUtil.ToFSharpFunc(new Func<DfaActivityRecord, Unit>(_ => null));
            var ar = new DfaActivityRecord("start", "Initiated", "f.wav", "u1", "t", "far", "100", false, "200", "300", 1);

            IConnectionState next = PbxTransitionTable.NextState((PbxState)typeof(PbxState).GetProperty(from).GetValue(null), (Transition)typeof(Transition).GetProperty(transition).GetValue(null), send, ar);

            Assert.Equal(held, next.IsConnectionStateIHold);
        }
    }
}
