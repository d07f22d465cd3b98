/*
 * Picks the ICallRecordService for a call record type and its activity records.
 */
using DrameNix.Common.Models;
using System.Collections.Generic;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICallRecordServiceStrategy
    {
        ICallRecordService GetStrategy(CallRecordType callRecordType, List<UniversalActivityRecord> uars);
    }
}
