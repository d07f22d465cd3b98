/*
 * Page navigator labelled JOIN that records the current call well as the one a conference should
 * be completed with.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.DialPadState.CloudHub;
using NLog;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
	/// <summary>
	///     Used for acknowledging and complete a conference with a call well.
	/// </summary>
	public class CloudHubConfMergeNavigator : ICloudHubPageNavigator
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		private CloudHubConfMergeNavigator()
		{
		}

		public string Label => "JOIN";

		/// <summary>
		/// Shared single instance; the constructor is private.
		/// </summary>
		public static ICloudHubPageNavigator Instance { get; } = new CloudHubConfMergeNavigator();

		public void Invoke(ICloudHubService cloudHubService, bool pressed)
		{
			if (pressed)
			{
				// Only a press acts; a release does nothing. The current call well is stored on
				// Storage and a KPI line is logged.
				cloudHubService.Storage.CompleteConferenceWith = cloudHubService.Storage.GetCurrentCallWell();
				Logger.LogKpi("Merge key used on transfer pbx call on CloudHub.");
			}
		}
	}
}
