/*
 * Turns a call model into a recording file name and into a short ucID, extension and number string
 * for logs.
 */
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using MineTra.Contracts.Gateway.Models;

namespace C9CallTypes.Pbx.ActivityRecord
{
    internal static class CallModelExtensions
    {
        public static string GetFileName(this ICallModel callModel, string userName)
        {
            if (callModel == null)
            {
                return string.Empty;
            }
            // Keeps the last eight digits of the start time in 100 ns ticks, so the value repeats
            // every 10 seconds. For example, ticks ending 123456789 give 23456789, and the name
            // becomes VcName-user-23456789-counter.c9w.
            var callStartPpmTimer = callModel.CallStartTime.Ticks % 100000000;

            return $"{callModel.VcName}-{userName}-{callStartPpmTimer}-{callModel.CallRecFileCounter}{".c9w"}";
        }

        public static string ToLog(this ICallModel callModel)
        {
            return "ucID=" + callModel.UcId + ", extension=" + callModel.Extension + ", toNumber=" + callModel.ConnectedNumber;
        }
    }
}
