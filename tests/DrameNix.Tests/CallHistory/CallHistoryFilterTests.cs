/*
 * Tests the call history service's OnFilter predicate by running entries through it with LINQ. The
 * service is built with all eighteen dependencies null, and the filter paths used here run without
 * them. xUnit creates a new instance of the class for each test, so filter state set in one test
 * does not carry into the other.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DrameNix.Common.Components.CallHistory;
using MineTra.Contracts;
using QuabeVia.Components.CallHistory;
using Xunit;

namespace DrameNix.Tests.CallHistory
{
    // The call history list's filter: the selected call types (their descriptions) and the
    // selected status decide which entries the panel shows.
    public class CallHistoryFilterTests
    {
        private readonly CallHistoryService _service = new CallHistoryService(null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null, null);

        private static CallHistoryEntry Entry(CallType type, bool outgoing = false, bool missed = false) =>
            new CallHistoryEntry { CallType = type, IsOutgoing = outgoing, IsMissed = missed };

        /// <summary>
        /// Returns the entries that OnFilter keeps, in input order.
        /// </summary>
        private List<CallHistoryEntry> Shown(params CallHistoryEntry[] entries) => entries.Where(_service.OnFilter).ToList();

        [Fact]
        public void EveryTypeIsShownUntilItIsDeselected()
        {
            var ringDown = Entry(CallType.RingDown);
            var intercom = Entry(CallType.Intercom);
            var clickToCall = Entry(CallType.Pbx);
            Assert.Equal(new[] { ringDown, intercom, clickToCall }, Shown(ringDown, intercom, clickToCall));

            // The removal is raised with the type descriptions, not enum values. Ring Down and
            // Click to Call are the descriptions of the RingDown and Pbx entries here.
            _service.OnCallTypeFilterChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new List<string> { "Ring Down", "Click to Call" }));

            Assert.Equal(new[] { intercom }, Shown(ringDown, intercom, clickToCall));
        }

        [Fact]
        public void TheStatusFilterTellsMissedReceivedAndInitiatedCallsApart()
        {
            var missed = Entry(CallType.ShoutDown, missed: true);
            var received = Entry(CallType.ShoutDown);
            var initiated = Entry(CallType.ShoutDown, outgoing: true);

            // All three entries share one type, which stays selected, so the status alone decides.
            // Missed matches IsMissed, Initiated matches IsOutgoing, and Received matches neither
            // flag.
            _service.SelectedCallHistoryStatus = CallHistoryStatus.Missed;
            Assert.Equal(new[] { missed }, Shown(missed, received, initiated));
            _service.SelectedCallHistoryStatus = CallHistoryStatus.Received;
            Assert.Equal(new[] { received }, Shown(missed, received, initiated));
            _service.SelectedCallHistoryStatus = CallHistoryStatus.Initiated;
            Assert.Equal(new[] { initiated }, Shown(missed, received, initiated));
        }
    }
}
