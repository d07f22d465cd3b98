/*
 * Wraps functions of a native SIP library for event subscriptions (BLF, presence, message summary
 * and custom events) and for publishing this endpoint's presence. One native handle is given to
 * the constructor and passed as the first argument of every native call. Each subscribe method
 * returns an integer id that the caller keeps and later hands to the unsubscribe method of the
 * same kind. No state is held beyond that handle, so subscription bookkeeping is left to the
 * caller.
 */
using System;
using System.Runtime.InteropServices;

namespace C9CallTypes.Pbx.Services.SipServices
{
	public class CSubscriptions
	{
		/// <summary>
		/// The class only stores this handle; it never checks, replaces or frees it.
		/// </summary>
		private IntPtr m_subscrPtr;

		public CSubscriptions(IntPtr subscrPtr)
		{
			m_subscrPtr = subscrPtr;
		}

		/// <summary>
		/// The URI is marshaled as a BSTR, and the native side reports the new subscription's id by
		/// writing through the ref argument.
		/// </summary>
		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_SubscribeBLF", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_SubscribeBLF(IntPtr subscrPtr, [MarshalAs(UnmanagedType.BStr)] string sipUri, ref Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_SubscribePresence", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_SubscribePresence(IntPtr subscrPtr, [MarshalAs(UnmanagedType.BStr)] string sipUri, ref Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_SubscribeMessageSummary", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_SubscribeMessageSummary(IntPtr cfgPtr, ref Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_SubscribeCustomEvent", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_SubscribeCustomEvent(IntPtr cfgPtr, [MarshalAs(UnmanagedType.BStr)] string eventName, [MarshalAs(UnmanagedType.BStr)] string mimeSubType, [MarshalAs(UnmanagedType.BStr)] string sipUri, ref Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_UnSubscribeBLF", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_UnSubscribeBLF(IntPtr subscrPtr, Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_UnSubscribePresence", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_UnSubscribePresence(IntPtr subscrPtr, Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_UnSubscribeMessageSummary", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_UnSubscribeMessageSummary(IntPtr subscrPtr, Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_UnSubscribeCustomEvent", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_UnSubscribeCustomEvent(IntPtr subscrPtr, Int32 subscriptionId);

		[DllImport("SIPVoIPSDK.dll", EntryPoint = "subscr_NotifyPresence", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		private static extern void subscr_NotifyPresence(IntPtr subscrPtr, Int32 open, [MarshalAs(UnmanagedType.BStr)] string status);

		/// <summary>
		/// The id starts at 0 and is returned as the native call left it, so 0 comes back if the
		/// native side never wrote it.
		/// </summary>
		public Int32 SubscribeBLF(string sipUri)
		{
			Int32 subscriptionId = 0;

			subscr_SubscribeBLF(m_subscrPtr, sipUri, ref subscriptionId);

			return subscriptionId;
		}

		public Int32 SubscribePresence(string sipUri)
		{
			Int32 subscriptionId = 0;

			subscr_SubscribePresence(m_subscrPtr, sipUri, ref subscriptionId);

			return subscriptionId;
		}

		/// <summary>
		/// Takes no URI; the returned id goes to UnSubscribeMessageSummary.
		/// </summary>
		public Int32 SubscribeMessageSummary()
		{
			Int32 subscriptionId = 0;

			subscr_SubscribeMessageSummary(m_subscrPtr, ref subscriptionId);

			return subscriptionId;
		}

		/// <summary>
		/// Strings are passed in the same order as the import declares them: event name, MIME
		/// subtype, then URI.
		/// </summary>
		public Int32 SubscribeCustomEvent(string eventName, string mimeSubType, string sipUri)
		{
			Int32 subscriptionId = 0;

			subscr_SubscribeCustomEvent(m_subscrPtr, eventName, mimeSubType, sipUri, ref subscriptionId);

			return subscriptionId;
		}

		/// <summary>
		/// Forwards the id unchecked to the native call and returns nothing, so a stale or unknown
		/// id raises no error here.
		/// </summary>
		public void UnSubscribeBLF(Int32 subscriptionId)
		{
			subscr_UnSubscribeBLF(m_subscrPtr, subscriptionId);
		}

		public void UnSubscribePresence(Int32 subscriptionId)
		{
			subscr_UnSubscribePresence(m_subscrPtr, subscriptionId);
		}

		public void UnSubscribeMessageSummary(Int32 subscriptionId)
		{
			subscr_UnSubscribeMessageSummary(m_subscrPtr, subscriptionId);
		}

		public void UnSubscribeCustomEvent(Int32 subscriptionId)
		{
			subscr_UnSubscribeCustomEvent(m_subscrPtr, subscriptionId);
		}

		/// <summary>
		/// Sends no subscription id; open goes as a plain Int32 and status as a BSTR.
		/// </summary>
		public void NotifyPresence(Int32 open, string status)
		{
			subscr_NotifyPresence(m_subscrPtr, open, status);
		}
	}
}
