/*
 * Converts an intercom receive-call mode to and from its other forms: the invoke mode used to
 * start a call, a short button label, a receive-call state value, and the mode stored as a string
 * on a button arrangement. Speaker and AutoAnswer are treated as the auto modes, and Ringing is
 * the fallback when parsing.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.Models;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Utility;
using DrariRia.Dto;

namespace C9CallTypes.Intercom.Utility
{
	public static class IntercomReceiveCallExtensions
	{
		public static string AutoAnswerTooltip = "Microphone and audio auto-engages.";
		public static string AutoSpeakerTooltip = "Caller audio is heard but microphone does not auto-engage.";
		public static string RingingTooltip = "All incoming calls ring.";

		/// <summary>
		/// Speaker and AutoAnswer map one-to-one; Ringing and any other value fall back to Normal.
		/// </summary>
		public static IntercomInvokeMode ToIntercomInvokeMode(this ReceiveCallMode state)
		{
			return state switch
			{
				ReceiveCallMode.Speaker => IntercomInvokeMode.Speaker,
				ReceiveCallMode.AutoAnswer => IntercomInvokeMode.AutoAnswer,
				_ => IntercomInvokeMode.Normal,
			};
		}

		/// <summary>
		/// Ringing and any value other than the two auto modes get an empty label, so only the auto
		/// modes show text.
		/// </summary>
		public static string ToButtonString(this ReceiveCallMode state)
		{
			return state switch
			{
				ReceiveCallMode.Speaker => "SPKR",
				ReceiveCallMode.AutoAnswer => "AUTO",
				_ => string.Empty,
			};
		}

		public static bool IsAutoAction(this ReceiveCallMode state)
		{
			return state is ReceiveCallMode.Speaker or ReceiveCallMode.AutoAnswer;
		}
		
		/// <summary>
		/// Matching is exact and case-sensitive, so "AutoSpeaker" gives Speaker, while
		/// "autoanswer", any other text, null or empty all give Ringing.
		/// </summary>
		public static ReceiveCallMode ReceiveCallStateToEnum(this ButtonArr btnArr)
		{
			if (string.IsNullOrEmpty(btnArr.ReceiveCallState))
			{
				return ReceiveCallMode.Ringing;
			}
			if (btnArr.ReceiveCallState.Equals("AutoAnswer"))
			{
				return ReceiveCallMode.AutoAnswer;
			}
			if (btnArr.ReceiveCallState.Equals("AutoSpeaker"))
			{
				return ReceiveCallMode.Speaker;
			}
			return ReceiveCallMode.Ringing;
		}

		/// <summary>
		/// Ringing is mapped here, so only values outside the three known modes become Unknown.
		/// </summary>
		public static ReceiveCallState ToReceiveCallState(this ReceiveCallMode state)
		{
			return state switch
			{
				ReceiveCallMode.AutoAnswer => ReceiveCallState.Autoanswer,
				ReceiveCallMode.Speaker => ReceiveCallState.Autospeaker,
				ReceiveCallMode.Ringing => ReceiveCallState.Ringing,
				_ => ReceiveCallState.Unknown
			};
		}
	}
}
