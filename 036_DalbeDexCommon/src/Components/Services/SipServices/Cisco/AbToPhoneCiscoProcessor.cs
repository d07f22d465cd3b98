/*
 * Extends the standard SIP processor with Cisco remote call control. It sends Cisco requests
 * through the phone library: bulk REGISTER, privacy, conference and cancel soft keys, and
 * dialog-info NOTIFYs for transfers. It also turns incoming REFER, NOTIFY, UPDATE and INFO traffic
 * into typed events. The constructor attaches handlers to AbtoPhoneClass and Dispose detaches
 * them. Each handler passes raw text to CiscoSipMessageExtractor and then calls one of the
 * internal Raise methods. Outgoing methods set header values with SetSIPHeaderValue before
 * starting the call or sending the request, so the order of setting then sending matters.
 * _divertExtensions ties divert calls to later tone and clear-down handling, and _dialogId and
 * _dialogVersion number the transfer NOTIFY bodies.
 */
using System;
using System.Collections.Generic;
using MineTra.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Components.Services.PbxServices;
using DalbeDex.Common.Components.Services.SipServices.Standard;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using System.Windows;
using System.Runtime.ExceptionServices;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices.Cisco
{
    /// <summary>
    /// Builds on AbToPhoneStandardProcessor for normal call flow and implements ICiscoSipProcessor.
    /// Most overrides only add a Cisco header and then delegate to the base method.
    /// </summary>
    public class AbToPhoneCiscoProcessor : AbToPhoneStandardProcessor, ICiscoSipProcessor
    {
        #region Events

        /// <summary>
        /// Raised with no data when a notify_display REFER arrives and the extractor finds no
        /// extension in it.
        /// </summary>
        public event Action FailedRefer;
        /// <summary>
        /// Raised instead of the normal cleared-connection event when the Reason header on the
        /// cleared line contains "Call completed elsewhere".
        /// </summary>
        public event Action<SipCallInfo> CallCompletedElsewhere;
        /// <summary>
        /// Arguments are the number taken from the NOTIFY URI, whether messages are waiting, and
        /// the new-message count. The count is 0 when messages are not waiting or the count could
        /// not be parsed.
        /// </summary>
        public event Action<string, bool, int> MessageWaiting;
        /// <summary>
        /// Per-line variant raised from bulkupdate REFERs. Arguments are the line key from the
        /// extractor, always true, and that line's count.
        /// </summary>
        public event Action<string, bool, int> MessageWaitingLineNo;
        /// <summary>
        /// Arguments are extension, address and line number. A bulkupdate first raises it with
        /// allExtensions, an empty address and 0, then once per line with byLineNo.
        /// </summary>
        public event Action<string, string, string> CfwdExtensionLineUpdate;
        /// <summary>
        /// Raised for a shared-line dialog NOTIFY in confirmed state whose IsHeld flag is false.
        /// </summary>
        public event Action<SipCallNotifyInfo> SharedLineActive;
        /// <summary>
        /// Raised for a shared-line dialog NOTIFY in confirmed state whose IsHeld flag is true.
        /// </summary>
        public event Action<SipCallNotifyInfo> SharedLineHeld;
        /// <summary>
        /// Raised for a terminated shared-line dialog, together with the replacing dialog the
        /// extractor returns through its out parameter.
        /// </summary>
        public event Action<SipCallNotifyInfo, SipCallNotifyInfo> SharedLineEnded;
        /// <summary>
        /// A cli or conn details update for conferencing.
        /// </summary>
        public event Action<SipCallUpdateInfo> ProcessUpdateMessage;
        /// <summary>
        /// Carries the on/off value the extractor reads from a privacyreq REFER.
        /// </summary>
        public event Action<bool> PrivacyRefer;
        /// <summary>
        /// Carries the held call id parsed from a holdretrievereq REFER and the whole raw REFER
        /// text.
        /// </summary>
        public event Action<string,string> HoldRetrieveRefer;

        /// <summary>
        /// Carries the tone type from a playtonereq REFER. Only types 1 and 2 are ever raised.
        /// </summary>
        public event Action<int> EntranceToneRefer;
        /// <summary>
        /// Carries the status code, which is always 404 from this class, and the divert target
        /// parsed from the cleared divert call.
        /// </summary>
        public event Action<int, string> FailedDivert;

        /// <summary>
        /// Each Raise method invokes its event only when a handler is attached, so raising with no
        /// subscribers does nothing. The methods are virtual, so a derived class can override them.
        /// </summary>
        internal virtual void RaiseHoldRetrieveRefer(string callid, string msg) { HoldRetrieveRefer?.Invoke(callid,msg); }
        internal virtual void RaiseEntranceToneRefer(int count) { EntranceToneRefer?.Invoke(count); }
        internal virtual void RaisePrivacyRefer(bool on) { PrivacyRefer?.Invoke(on); }
        internal virtual void RaiseFailedRefer() { FailedRefer?.Invoke(); }
        internal virtual void RaiseFailedDivert(int status, string msg) { FailedDivert?.Invoke(status,msg); }
        internal virtual void RaiseCallCompletedElsewhere(SipCallInfo message) { CallCompletedElsewhere?.Invoke(message); }
        internal virtual void RaiseMessageWaitingLineNo(string lineNo, bool messageWaiting, int newMessages) { MessageWaitingLineNo?.Invoke(lineNo, messageWaiting, newMessages); }
        internal virtual void RaiseCfwdExtensionLineUpdate(string extension, string address, string linenum) { CfwdExtensionLineUpdate?.Invoke(extension, address, linenum); }
        internal virtual void RaiseMessageWaiting(string toExtension, bool messageWaiting, int newMessages) { MessageWaiting?.Invoke(toExtension, messageWaiting, newMessages); }
        internal virtual void RaiseSharedLineActive(SipCallNotifyInfo message) { SharedLineActive?.Invoke(message); }
        internal virtual void RaiseSharedLineHeld(SipCallNotifyInfo message) { SharedLineHeld?.Invoke(message); }
        internal virtual void RaiseSharedLineEnded(SipCallNotifyInfo notifyMessage, SipCallNotifyInfo replaceSipCallNotify) { SharedLineEnded?.Invoke(notifyMessage, replaceSipCallNotify); }
        /// <summary>
        /// Raises ProcessUpdateMessage with the parsed UPDATE data.
        /// </summary>
        internal virtual void RaiseUpdateCli(SipCallUpdateInfo info) { ProcessUpdateMessage?.Invoke(info); }
        #endregion Events

        /// <summary>
        /// Played through the phone library after a playtonereq REFER names an extension. It
        /// follows an outgoing failure with code 486.
        /// </summary>
        private const string BusyToneFile = "busy-signal.wav";
        /// <summary>
        /// Parses raw SIP text and library call state into SipCallInfo, SipCallUpdateInfo and
        /// SipCallNotifyInfo. The constructor creates it from the same phone object that raises the
        /// events.
        /// </summary>
        private readonly CiscoSipMessageExtractor _sipCiscoExtractor;
        /// <summary>
        /// Used only to show the call-preservation message from in-dialog NOTIFYs.
        /// </summary>
        private readonly IPbxErrorService _pbxErrorService;
        private bool _cisco_conf = false;
        /// <summary>
        /// Destination of divert calls. DivertExtension appends "-target" to it, and the alerting
        /// and clearing handlers test ToExtension against it to keep divert legs apart from real
        /// calls.
        /// </summary>
        private const string CiscoDivertToPrefix = "x-cisco-serviceuri-cfwdall";
        /// <summary>
        /// This marker and the next two are searched for in notify_display REFER text to choose the
        /// negative failure code passed to OnOutgoingFailed.
        /// </summary>
        private const string MaxBargeString = "€,";
        private const string FailedBargeString = "€)";
        private const string NotActiveKeyString = "€-";
        private const string ConferenceText2 = "€4";
        /// <summary>
        /// A fresh GUID with its hyphens removed, giving 32 hex characters per instance. It is sent
        /// as Refer-To, Content-Id and part of Session-ID on remote-control REFERs.
        /// </summary>
        public string LocalUid = Guid.NewGuid().ToString().Replace("-", "");
        /// <summary>
        /// Extensions with a divert call under way. DivertExtension adds entries, the clear handler
        /// removes an entry when its divert leg ends, and RegisterExtension empties the set. While
        /// an entry is present, entrance tones for it are not raised.
        /// </summary>
        private HashSet<string> _divertExtensions = new HashSet<string>();
        /// <summary>
        /// Version number written into each dialog-info NOTIFY. It is post-incremented on every
        /// send, so the first body carries 1 and the next carries 2.
        /// </summary>
        int _dialogVersion = 1;
        /// <summary>
        /// Dialog id written into dialog-info NOTIFYs. Each call to the tagged ConnectToLine
        /// overload increments it, so after one such call it is 2.
        /// </summary>
        int _dialogId = 1;
        /// <summary>
        /// Makes Dispose run its unsubscription and base disposal only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Multipart body attached to REGISTER. Its boundary name must match the content type given
        /// in RegisterExtension. The first part asks for bulk registration of all contacts; the
        /// second lists the remote-control options offered.
        /// </summary>
        protected const string RegisterBody =
            "\r\n--uniqueBoundary\r\n" +
            "Content-Type: application/x-cisco-remotecc-request+xml\r\n" +
            "Content-Disposition: session;handling=optional\r\n\r\n" +
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" +
            "<x-cisco-remotecc-request>\r\n" +
            "<bulkregisterreq>\r\n" +
            "<contact all=\"true\">\r\n" +
            "<register></register>\r\n" +
            "</contact>\r\n" +
            "</bulkregisterreq>\r\n" +
            "</x-cisco-remotecc-request>\r\n" +
            "\r\n--uniqueBoundary\r\n" +
            "Content-Type: application/x-cisco-remotecc-request+xml\r\n" +
            "Content-Disposition: session;handling=optional\r\n\r\n" +
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?> \r\n" +
            "<x-cisco-remotecc-request>\r\n" +
            "<optionsind>\r\n" +
            "  <combine max=\"6\">\r\n" +
            "   <remotecc>\r\n" +
            "    <status></status>\r\n" +
            "   </remotecc>\r\n" +
            "  <service-control></service-control>\r\n" +
            "  </combine>\r\n" +
            "  <dialog usage=\"hook status\">\r\n" +
            "   <unot></unot>\r\n" +
            "   <sub></sub>\r\n" +
            "  </dialog>\r\n" +
            "  <dialog usage=\"shared line\">\r\n" +
            "   <unot></unot>\r\n" +
            "   <sub></sub>\r\n" +
            "  </dialog>\r\n" +
            "  <presence usage=\"blf speed dial\">\r\n" +
            "   <unot></unot>\r\n" +
            "   <sub></sub>\r\n" +
            "  </presence>\r\n" +
            "  <joinreq></joinreq>\r\n" +
            "  <cfwdall-anyline></cfwdall-anyline>\r\n" +
            "  <coaching></coaching>\r\n" +
            "  <oosalarm></oosalarm>\r\n" +
            "</optionsind>\r\n" +
            "</x-cisco-remotecc-request>\r\n" +
            "\r\n--uniqueBoundary--\r\n" +
            "";

        /// <summary>
        /// SetPrivacy formats this with "on" or "off". The dialog id elements stay empty and line
        /// key 0 is used.
        /// </summary>
        protected const string PrivacyBody = // {0} = on or off
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<x-cisco-remotecc-request>\n" +
            "  <linekeyeventmsg>\n" +
            "   <linekeyevent>privacy</linekeyevent>\n" +
            "   <status>{0}</status>\n" +
            "   <dialogid>\n" +
            "       <callid></callid>\n" +
            "       <localtag></localtag>\n" +
            "       <remotetag></remotetag>\n" +
            "   </dialogid>\n" +
            "   <linekeynumber>0</linekeynumber>\n" +
            "  </linekeyeventmsg>\n" +
            "</x-cisco-remotecc-request>";

        /// <summary>
        /// Conference soft-key event naming the active dialog and the consult dialog. The
        /// invocation type is fixed to explicit, unlike the cancel body below.
        /// </summary>
        protected const string ResumeConferenceBody =   //{0} = active call id, {1} = active fromtag, {2} = active totag, {3} = held call id, {4} = held from tag, {5} = held totag
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"+
            "<x-cisco-remotecc-request>\n"+
            "<softkeyeventmsg>\n"+
            "  <softkeyevent>Conference</softkeyevent>\n"+
            "  <dialogid>\n"+
            "    <callid>{0}</callid>\n"+
            "    <localtag>{1}</localtag>\n"+
            "    <remotetag>{2}</remotetag>\n"+
            "  </dialogid>\n"+
            "  <linenumber>0</linenumber>\n"+
            "  <participantnum>0</participantnum>\n"+
            "  <consultdialogid>\n"+
            "    <callid>{3}</callid>\n"+
            "    <localtag>{4}</localtag>\n"+
            "    <remotetag>{5}</remotetag>\n"+
            "  </consultdialogid>\n"+
            "  <state>false</state>\n"+
            "  <joindialogid>\n"+
            "    <callid></callid>\n"+
            "    <localtag></localtag>\n"+
            "    <remotetag></remotetag>\n"+
            "  </joindialogid>\n"+
            "  <eventdata>\n"+
            "    <invocationtype>explicit</invocationtype>\n"+
            "  </eventdata>\n"+
            "  <userdata></userdata>\n"+
            "  <softkeyid>0</softkeyid>\n"+
            "  <applicationid>0</applicationid>\n"+
            "</softkeyeventmsg>\n"+
            "</x-cisco-remotecc-request>\n"+
            "";

        /// <summary>
        /// Cancel soft-key event with the same dialog layout as the conference body.
        /// CancelConferenceN passes explicit as {6} and CancelTransfer passes implicit.
        /// </summary>
        protected const string CancelExclusiveHoldBody =    //{0} = active call id, {1} = active fromtag, {2} = active totag, {3} = held call id, {4} = held from tag, {5} = held totag, {6} = Explicit || Implicit
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"+
            "<x-cisco-remotecc-request>\n"+
            "<softkeyeventmsg>\n"+
            "  <softkeyevent>Cancel</softkeyevent>\n"+
            "  <dialogid>\n"+
            "    <callid>{0}</callid>\n"+
            "    <localtag>{1}</localtag>\n"+
            "    <remotetag>{2}</remotetag>\n"+
            "  </dialogid>\n"+
            "  <linenumber>0</linenumber>\n"+
            "  <participantnum>0</participantnum>\n"+
            "  <consultdialogid>\n"+
            "    <callid>{3}</callid>\n"+
            "    <localtag>{4}</localtag>\n"+
            "    <remotetag>{5}</remotetag>\n"+
            "  </consultdialogid>\n"+
            "  <state>false</state>\n"+
            "  <joindialogid>\n"+
            "    <callid></callid>\n"+
            "    <localtag></localtag>\n"+
            "    <remotetag></remotetag>\n"+
            "  </joindialogid>\n"+
            "  <eventdata>\n"+
            "    <invocationtype>{6}</invocationtype>\n"+
            "  </eventdata>\n"+
            "  <userdata></userdata>\n"+
            "  <softkeyid>0</softkeyid>\n"+
            "  <applicationid>0</applicationid>\n"+
            "</softkeyeventmsg>\n"+
            "</x-cisco-remotecc-request>\n"+
            "";

        /// <summary>
        /// Partial dialog-info body announcing a dialog in trying state whose primary call is on
        /// hold for transfer.
        /// </summary>
        protected const string NotifyTryingBody = //{0} = version, {1} = remote extension, {2} = dialogId, {3} = new call id, {4} = new from tag, {5} = called call id, {6} = called from tag, {7} = called to tag
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<dialog-info xmlns:call=\"urn:x-cisco:parmams:xml:ns:dialog-info:dialog:callinfo-dialog\" version=\"{0}\" " +
            "state=\"partial\" entity=\"{1}\">\n" +
            "<dialog id=\"{2}\" call-id=\"{3}\" local-tag=\"{4}\"><state>trying</state><call:primary " +
            "call-id=\"{5}\" local-tag=\"{6}\" remote-tag=\"{7}\"><hold-reason>transfer</hold-reason></call:primary></dialog>\n" +
            "</dialog-info>";

        /// <summary>
        /// Partial dialog-info body that marks the dialog terminated, using the same dialog id that
        /// NotifyTransferTrying sent.
        /// </summary>
        protected const string NotifyTerminateBody = //{0} = version, {1} = remote extension, {2} = dialogId, {3} = new call id, {4} = new from tag
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
            "<dialog-info xmlns:call=\"urn:x-cisco:parmams:xml:ns:dialog-info:dialog:callinfo-dialog\" version=\"{0}\" " +
            "state=\"partial\" entity=\"{1}\"><dialog id=\"{2}\" call-id=\"{3}\" local-tag=\"{4}\">" +
            "<state>terminated</state></dialog></dialog-info>";

        /// <summary>
        /// ReferTransfer formats this into the !ReferToReplaces header value.
        /// </summary>
        protected const string ReferBody = "{0};to-tag={1};from-tag={2}"; //{0} = new call id, {1} = new call local tag, {2} = called local tag

        /// <summary>
        /// The base constructor runs first. The handlers attached here are the ones Dispose(bool)
        /// detaches.
        /// </summary>
        public AbToPhoneCiscoProcessor(ILogService logService, ICAbtoPhoneClass abtoPhoneClass, ISipConfigSettings sipConfigSettings,
            IAssemblyService assemblyService, IUserPreferenceCacheService userPreferenceCacheService, INetworkConnectivityService networkConnectivityService, DrameNix.Common.Components.Audio.IAudioDeviceManager deviceManager, ICallStore callStore, IPbxErrorService pbxErrorService)
            : base(logService, abtoPhoneClass, sipConfigSettings, assemblyService, userPreferenceCacheService, networkConnectivityService, deviceManager, callStore)
        {
            // The extractor reads from the same phone object that raises the events, so the parsed
            // data and the events come from one source.
            _sipCiscoExtractor = new CiscoSipMessageExtractor(abtoPhoneClass);
            AbtoPhoneClass.OnReceivedRequestUpdate += Phone_OnReceivedRequestUpdate;
            AbtoPhoneClass.OnPhoneNotify += Phone_OnPhoneNotify;
            AbtoPhoneClass.OnReceivedRequestRefer += Phone_OnRequestRefer;
            AbtoPhoneClass.OnReceivedSipNotifyMsg += Phone_OnReceivedSipNotifyMessage;
            AbtoPhoneClass.OnReceivedSipNotifyMsgInDialog += Phone_OnReceivedSipNotifyMsgInDialog;
            AbtoPhoneClass.OnReceivedRequestInfo += Phone_OnOnReceivedRequestInfo;
            _pbxErrorService = pbxErrorService;
        }
        
        /// <summary>
        /// This attribute lets corrupted-state exceptions, such as access violations, reach catch
        /// blocks in the method under .NET Framework. It is repeated on the other phone-library
        /// methods.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void RegisterExtension(string extension, string domain)
        {
            // Clearing first drops divert markers left from an earlier registration.
            _divertExtensions.Clear();
            AtpInstance.Config.InstId = SipConfigSettings.InstId;
            AtpInstance.Config.SipModel = SipConfigSettings.SipModel;
            // The content type names the same boundary used inside RegisterBody. It is set before
            // base.RegisterExtension so that the registration it starts can use this body.
            AtpInstance.Config.SetRegisterBody(RegisterBody, "multipart/mixed; boundary=uniqueBoundary");
            base.RegisterExtension(extension, domain);
        }

        [HandleProcessCorruptedStateExceptions]
        public override int ConnectToLine(string fromExtension, string toExtension, string displayName, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            int line = 0;
            if (AtpInstance == null)
            {
                return line;
            }

            var mixerId = GetMixerId(audioDevice);
            // Presents displayName as the calling party at fromExtension@domain, for example
            // "Desk" <sip:1001@domain>;party=calling. The header is set before the call starts.
            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain +
                ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            // StartCall3_Mixer returns the line id that later hold, resume and clear calls use.
            line = AtpInstance.StartCall3_Mixer(GetDestination(toExtension), fromExtension, mixerId);
            // Moves the new line's audio from no device to audioDevice.
            SetConnectionMixer(line, AudioDeviceTarget.None, audioDevice);
            return line;
        }
        [HandleProcessCorruptedStateExceptions]
        public override int DivertExtension(string fromExtension, string toExtension)
        {
            int line = 0;
            if (AtpInstance == null)
            {
                return line;
            }

            // Recorded before dialling. A playtonereq REFER whose display text names this
            // extension then raises no entrance tone, and the clear handler removes the entry when
            // the divert leg ends.
            _divertExtensions.Add(fromExtension);

            // Example: toExtension 2001 gives x-cisco-serviceuri-cfwdall-2001. An empty
            // toExtension dials the bare prefix.
            string divertString = CiscoDivertToPrefix;
            if (!string.IsNullOrEmpty(toExtension))
            {
                divertString += "-" + toExtension;
            }

            // Here the extension itself is used as the display name.
            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + fromExtension + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain +
                ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            // No mixer or audio device is passed for a divert call.
            line = AtpInstance.StartCall3(divertString, fromExtension);
            return line;
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int ConnectToLine(string fromExtension, string toExtension, string displayName, string callId, string localTag, string remoteTag,
            AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            int line = 0;

            // Incremented before the null check, so it advances even when no call is started.
            _dialogId++;

            if (AtpInstance == null)
            {
                return line;
            }

            // Forces the new call's Call-ID and From tag to the given values. The To tag is set
            // only when remoteTag is non-empty.
            AtpInstance.SetSIPHeaderValue("!Call-ID", callId);
            AtpInstance.SetSIPHeaderValue("!FromTag", localTag);

            if (!string.IsNullOrEmpty(remoteTag))
            {
                AtpInstance.SetSIPHeaderValue("!ToTag", remoteTag);
            }

            var mixerId = GetMixerId(audioDevice);
            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain +
                ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            line = AtpInstance.StartCall3_Mixer(GetDestination(toExtension), fromExtension, mixerId);
            // Unlike the other ConnectToLine overload, no SetConnectionMixer call follows the
            // start.
            return line;
        }

        [HandleProcessCorruptedStateExceptions]
        public override void HoldCall(int line)
        {
            // Adds the Cisco remote-control hold marker as Call-Info before the base hold runs.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>");
            base.HoldCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public override void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // Adds the Cisco remote-control resume marker before the base resume runs.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>");
            base.ResumeCall(line, conn, preAudioDevice, audioDevice);
        }

        [HandleProcessCorruptedStateExceptions]
        public override void HoldTransfer(int line)
        {
            // The hold itself is base.HoldCall; only the Call-Info reason (transfer) differs from
            // a plain hold.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>; reason= transfer");
            base.HoldCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public override void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // Resume with reason transfer delegates to base.ResumeTransfer, unlike HoldTransfer,
            // which uses the plain base hold.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>; reason= transfer");
            base.ResumeTransfer(line, conn, preAudioDevice, audioDevice);
        }
        [HandleProcessCorruptedStateExceptions]
        public override void HoldConference(int line)
        {
            // Conference hold also goes through base.HoldCall, with reason conference in
            // Call-Info.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>; reason= conference");
            base.HoldCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public override void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None,
            AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // Resume with reason conference delegates to base.ResumeConference.
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>; reason= conference");
            base.ResumeConference(line, conn, preAudioDevice, audioDevice);
        }

        [HandleProcessCorruptedStateExceptions]
        public void ResumeConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _cisco_conf = true;
            // The REFER target is the registration domain with any port removed, so host:5060
            // becomes host.
            string adress = AtpInstance.Config.RegDomain.Split(':')[0];
            // Headers are set on AbtoPhoneClass and the REFER is sent through AtpInstance, always
            // in that order. Date uses the "r" RFC 1123 pattern.
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            // The first dialog fills dialogid and the second fills consultdialogid.
            var conferenceString = string.Format(ResumeConferenceBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2);
            AtpInstance.SendRequestRefer(adress, conferenceString);
        }

        [HandleProcessCorruptedStateExceptions]
        public void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _cisco_conf = true;
            string adress = AtpInstance.Config.RegDomain.Split(':')[0];
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            // Require: norefersub is set for the cancel requests but not in ResumeConferenceN.
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            // Passes explicit as the invocation type, so the first dialog becomes the active one
            // and the second the consult one.
            string conferenceString = string.Format(CancelExclusiveHoldBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2, "explicit");
            AtpInstance.SendRequestRefer(adress, conferenceString);
        }

        [HandleProcessCorruptedStateExceptions]
        public void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            string adress = AtpInstance.Config.RegDomain.Split(':')[0];
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            // Same cancel body as CancelConferenceN, but with invocation type implicit.
            string conferenceString = string.Format(CancelExclusiveHoldBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2, "implicit");
            AtpInstance.SendRequestRefer(adress, conferenceString);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void NotifyTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag,
            string primaryRemoteTag)
        {
            // Entity and NOTIFY target are both sip:extension@domain. Example: the first send
            // after one tagged ConnectToLine carries version 1 and dialog id 2.
            var trying = string.Format(NotifyTryingBody, _dialogVersion++, "sip:" + extension + "@" + SipConfigSettings.Domain, _dialogId, newCallId, newLocalTag, primaryCallId, primaryLocalTag, primaryRemoteTag);
            AtpInstance.SendRequestNotify("sip:" + extension + "@" + SipConfigSettings.Domain, trying);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void NotifyTransferDone(string extension, string callId, string localTag)
        {
            // Uses the current _dialogId. To terminate the dialog that NotifyTransferTrying
            // announced, it must run before another tagged ConnectToLine changes that id.
            var terminate = string.Format(NotifyTerminateBody, _dialogVersion++, "sip:" + extension + "@" + SipConfigSettings.Domain, _dialogId, callId, localTag);
            AtpInstance.SendRequestNotify("sip:" + extension + "@" + SipConfigSettings.Domain, terminate);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ReferTransfer(string callId, string newLocalTag, string localTag)
        {
            // Only sets a header; nothing is sent here. Example value: abc;to-tag=t1;from-tag=t2.
            AtpInstance.SetSIPHeaderValue("!ReferToReplaces", string.Format(ReferBody, callId, newLocalTag, localTag));
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int AcceptSharedLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            var mixerId = GetMixerId(audioDevice);
            // Replaces names the shared-line dialog, with localTag as to-tag and remoteTag as
            // from-tag, so the new call can take over that dialog.
            AtpInstance.SetSIPHeaderValue("Replaces", callId + ";to-tag=" + localTag + ";from-tag=" + remoteTag);
            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + extension + "@" + SipConfigSettings.Domain +
                ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            // Returns the new line id from StartCall3_Mixer.
            return AtpInstance.StartCall3_Mixer(GetDestination(connectTo), extension, mixerId);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int BargeLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            var mixerId = GetMixerId(audioDevice);
            // Sends a cbarge Call-Info and a Join header on the target dialog. It uses the same
            // tag mapping as AcceptSharedLine, written in the other order, and sets no
            // Remote-Party-ID.
            AtpInstance.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:cbarge>");
            AtpInstance.SetSIPHeaderValue("join", callId + ";from-tag=" + remoteTag + ";to-tag=" + localTag);
            return AtpInstance.StartCall3_Mixer(GetDestination(connectTo), extension, mixerId);
        }

        #region Event Handlers
        internal override void Phone_OnIncomingCall2(string addrfrom, string addrto, int connectionid, int lineid)
        {
            // "From" is passed to the extractor along with the line and connection. A null result
            // drops the call with no event.
            SipCallInfo message = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid, "From");
            if (message == null) { return; }
            RaiseIncomingCall(message);
        }

        internal override void Phone_OnRemoteAlerting(int connectionid, int lineid, int responsecode, string reasonmsg)
        {
            SipCallInfo message = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid);
            if (message == null) { return; }
            // Divert legs are skipped, so they raise no outgoing-trying event, set no current line
            // and start no ringback.
            if (message.ToExtension.Contains(CiscoDivertToPrefix))
            {
                return;
            }
            OnOutgoingTrying(message);
            AbtoPhoneClass?.SetCurrentLine(lineid);
            // Ringback starts only on 180. Other alerting codes still report trying and set the
            // current line.
            if (responsecode == 180)
            {
                StartPlayBackLine(lineid);
            }
        }

        internal override void Phone_OnClearedConnection(int connectionid, int lineid, int status)
        {
            // Ringback stops first, even when no call info is found for the connection.
            StopPlayBackLine(lineid);
            var message = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid);
            // The log uses null-conditional access because message may still be null here.
            _logService.Info($"ucID={message?.CallId}, extension={message?.FromNumber}, toNumber={message?.ToExtension}, " +
                             $"StatusCode={status}, Reason={message?.Reason}");
            if (message == null) { return; }
            // A divert leg has ended. Its extension leaves the divert set whatever the status, and
            // no cleared-connection event is raised for it.
            if (message.ToExtension.Contains(CiscoDivertToPrefix))
            {
                _divertExtensions.Remove(message.FromNumber);
                // Only status 404 raises FailedDivert; other statuses end the divert without an
                // event.
                if (status == 404)
                {
                    // The divert target is the text after the prefix and its "-" separator; for
                    // "x-cisco-serviceuri-cfwdall-2001" this yields "2001". With no target,
                    // ToExtension is the bare prefix and an empty target is reported.
                    string prefix = message.ToExtension.Length > CiscoDivertToPrefix.Length + 1
                        ? message.ToExtension.Substring(CiscoDivertToPrefix.Length + 1)
                        : string.Empty;
                    RaiseFailedDivert(status, prefix);
                }
                return;
            }
            // Reads the Reason header recorded for this line to tell a call answered elsewhere
            // from a normal clear.
            string reason = AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);
            if (!string.IsNullOrWhiteSpace(reason) && reason.Contains("Call completed elsewhere"))
            {
                RaiseCallCompletedElsewhere(message);
                return;
            }
            RaiseClearedConnection(message, status, lineid);
        }

        internal override void Phone_OnEstablishedCall(string msg, int connectionId, int lineid)
        {
            // Call info is found by connection. Then the latest UPDATE for the line, if any,
            // replaces ToExtension and Cli with the remote party number and id.
            SipCallInfo message = _sipCiscoExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (message == null) { return; }
            SipCallUpdateInfo updateInfo = _sipCiscoExtractor.GetUpdateMessageByLine(lineid);
            if (updateInfo != null)
            {
                message.ToExtension = updateInfo.RemotePartyNumber;
                message.Cli = updateInfo.RemotePartyId;
            }
            // Ringback stops before the established event is raised.
            StopPlayBackLine(lineid);
            RaiseCallEstablished(message);
        }

        internal void Phone_OnReceivedSipNotifyMessage(string sipnotifymsgstr)
        {
            // Empty NOTIFY text is ignored.
            if (string.IsNullOrEmpty(sipnotifymsgstr)) { return; }
            try
            {
                var number = _sipCiscoExtractor.GetNumberFromUri(sipnotifymsgstr);
                // Message-waiting NOTIFYs are handled here and return. Any other NOTIFY is tried
                // as a shared-line dialog.
                if (sipnotifymsgstr.Contains("Messages-Waiting"))
                {
                    if (sipnotifymsgstr.Contains("Messages-Waiting: no"))
                    {
                        RaiseMessageWaiting(number, false, 0);
                    }
                    else if (sipnotifymsgstr.Contains("Messages-Waiting: yes"))
                    {
                        bool good = false;
                        // Each group matches one digit. Example: "Voice-Message: 2/1 (0/0)" gives
                        // 2 new messages, while "12/0" does not match and the count falls back to
                        // 0.
                        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("Voice-Message: (\\d)\\/(\\d) \\((\\d)\\/(\\d)\\)");
                        var match = regex.Match(sipnotifymsgstr);
                        if (match.Success)
                        {
                            int newMessages;
                            if (int.TryParse(match.Groups[1].Value, out newMessages))
                            {
                                RaiseMessageWaiting(number, true, newMessages);
                                good = true;
                            }
                        }
                        // With "yes" but no parsable count, messages are still reported as
                        // waiting, with 0 new messages.
                        if (!good)
                        {
                            RaiseMessageWaiting(number, true, 0);
                        }
                    }
                    return;
                }

                // The extractor also returns the replacing dialog, which only the terminated
                // branch uses.
                SipCallNotifyInfo callInfo = _sipCiscoExtractor.GetNotifyMessage(sipnotifymsgstr, number, out SipCallNotifyInfo replaceCall);
                if (callInfo != null)
                {
                    // States are compared without regard to case. States other than confirmed and
                    // terminated raise nothing.
                    if (callInfo.State.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (callInfo.IsHeld)
                        {
                            RaiseSharedLineHeld(callInfo);
                        }
                        else
                        {
                            RaiseSharedLineActive(callInfo);
                        }
                    }
                    else if (callInfo.State.Equals("terminated", StringComparison.CurrentCultureIgnoreCase))
                    {
                        RaiseSharedLineEnded(callInfo, replaceCall);
                    }
                }
            }
            catch (Exception ex)
            {
                // Parsing errors are logged as fatal with the raw text and are not rethrown.
                _logService.Fatal(ex, "Unable to parse notify string " + sipnotifymsgstr);
            }
        }

        private void Phone_OnReceivedSipNotifyMsgInDialog(int connectionId, int lineId, string sipnotifymsgstr)
        {
            if (string.IsNullOrEmpty(sipnotifymsgstr)) { return; }
            // Only the call-preservation action is handled; false is passed as ShowError's second
            // argument.
            if (sipnotifymsgstr.Contains("action=call-preservation"))
            {
                _pbxErrorService.ShowError("The other participant on the call has lost connection to the server. This call has been switched to preservation mode. You will not have access to your regular features for this call.", false);
            }
        }

        internal void Phone_OnPhoneNotify(string message)
        {
            // Only failure notices are handled; others return at once. Both prefixes are stripped
            // so the extractor gets only the text after them.
            string good = "Redirect Success. Connection:";
            string bad = "Redirect Failure. Connection:";
            if (!message.Contains(bad))
            {
                return;
            }
            message = message.Replace(bad, "");
            message = message.Replace(good, "");
            SipCallInfo sipCallInfo = _sipCiscoExtractor.GetRedirectCallMessage(message);
            if (sipCallInfo == null)
            {
                return;
            }
            RaiseTransferFailed(sipCallInfo);
        }

        internal void Phone_OnReceivedRequestUpdate(int connectionid, int lineid, string msg)
        {
            // The extractor receives the line and the raw text. A null result ends handling before
            // the method is checked.
            SipCallUpdateInfo updateInfo = _sipCiscoExtractor.GetUpdateMessageByLine(lineid, msg);
            if (updateInfo == null) { return; }

            // Only text beginning with "update" (in any case) is handled. The ringout UI state
            // starts ringback and any other state stops it, and then the parsed data is raised.
            if (msg.StartsWith("update", StringComparison.CurrentCultureIgnoreCase))
            {
                if (string.Equals(_sipCiscoExtractor.GetUiState(msg), "ringout", StringComparison.CurrentCultureIgnoreCase))
                {
                    StartPlayBackLine(lineid);
                }
                else
                {
                    StopPlayBackLine(lineid);
                }
                RaiseUpdateCli(updateInfo);
            }
        }

        internal void Phone_OnOnReceivedRequestInfo(int connectionId, int lineId, string contentType, string body)
        {
            try
            {
                // The return value is not used. Parse errors are logged and not rethrown.
                _sipCiscoExtractor.GetBargeMessage(lineId, body);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to parse info message messageBody=" + body);
            }
        }

        internal void Phone_OnRequestRefer(int connectionid, int lineid, string msg)
        {
            if (string.IsNullOrEmpty(msg)) { return; }
            try
            {
                // playtonereq is handled alone and returns. Tone types 1 and 2 raise
                // EntranceToneRefer unless displayMessage names an extension with a divert under
                // way. If an extension was found, it then fails with 486 and the busy file plays.
                if (msg.Contains("playtonereq"))
                {
                    int tonetype;
                    string displayMessage;
                    string extension = _sipCiscoExtractor.GetCallToPlayTone(msg, out tonetype, out displayMessage);
                    if (tonetype == 1 || tonetype == 2)
                    {
                        if (!_divertExtensions.Contains(displayMessage))
                        {
                            RaiseEntranceToneRefer(tonetype);
                        }
                    }
                    if (string.IsNullOrWhiteSpace(extension))
                    {
                        return;
                    }
                    OnOutgoingFailed(extension, 486);
                    AbtoPhoneClass.PlayFile(BusyToneFile);
                    return;
                }

                // cfwdallupdate does not return, so later checks still run on the same text. An
                // update is raised only when linenum, address and extension are all present and
                // extension is not blank.
                if (msg.Contains("cfwdallupdate"))
                {
                    IDictionary<string, string> cfwdAllAddress = _sipCiscoExtractor.GetLineCfwdallAddress(msg);
                    if (cfwdAllAddress != null)
                    {
                        string linenum = string.Empty;
                        string address = string.Empty;
                        string extension = string.Empty;
                        bool linenumOk = cfwdAllAddress.TryGetValue("linenum", out linenum);
                        bool addressOk = cfwdAllAddress.TryGetValue("address", out address);
                        bool extensionOk = cfwdAllAddress.TryGetValue("extension", out extension);
                        if (linenumOk && addressOk && extensionOk && !string.IsNullOrWhiteSpace(extension))
                        {
                            RaiseCfwdExtensionLineUpdate(extension, address, linenum);
                        }
                    }
                }

                // notify_display ends handling. With an extension, the markers are checked in
                // order and map to -1, -2 and -3, with 481 otherwise. Without an extension, only
                // FailedRefer is raised.
                if (msg.Contains("notify_display"))
                {
                    //device notification
                    string extension = _sipCiscoExtractor.GetCallToNotify(msg);
                    if (!string.IsNullOrEmpty(extension))
                    {
                        if (msg.Contains(MaxBargeString))
                        {
                            OnOutgoingFailed(extension, -1);
                        }
                        else if (msg.Contains(NotActiveKeyString))
                        {
                            OnOutgoingFailed(extension, -2);
                        }
                        else if (msg.Contains(FailedBargeString))
                        {
                            OnOutgoingFailed(extension, -3);
                        }
                        else
                        {
                            OnOutgoingFailed(extension, 481);
                        }
                    }
                    else
                    {
                        RaiseFailedRefer();
                        if (msg.Contains(FailedBargeString))
                        {
                            // Only logs the expected follow-up error; nothing else happens for the
                            // failed-barge marker here.
                            _logService.Debug("Sip server error 500 should follow.");
                        }
                    }
                    return;
                }

                // bulkupdate falls through to the later checks. It raises forwarding updates
                // first, then message-waiting counts per line.
                if (msg.Contains("bulkupdate"))
                {
                    List<IDictionary<string, string>> lineCfwdAddress = _sipCiscoExtractor.GetBulkUpdateLines2(msg);
                    if (lineCfwdAddress != null && lineCfwdAddress.Count > 0)
                    {
                        // The allExtensions update comes before the per-line ones and is raised
                        // only when at least one line was parsed. A line is skipped if it lacks
                        // linenum or address.
                        RaiseCfwdExtensionLineUpdate("allExtensions", "", "0");
                        foreach (IDictionary<string, string> cfwdAddress in lineCfwdAddress)
                        {
                            string linenum = string.Empty;
                            string address = string.Empty;
                            bool linenumOk = cfwdAddress.TryGetValue("linenum", out linenum);
                            bool addressOk = cfwdAddress.TryGetValue("address", out address);
                            if (linenumOk && addressOk)
                            {
                                RaiseCfwdExtensionLineUpdate("byLineNo", address, linenum);
                            }
                        }
                    }

                    // Message-waiting counts are raised even when no forwarding lines were found,
                    // always with messageWaiting set to true.
                    foreach (KeyValuePair<string, int> updateLine in _sipCiscoExtractor.GetBulkUpdateLines(msg))
                    {
                        RaiseMessageWaitingLineNo(updateLine.Key, true, updateLine.Value);
                    }
                }

                // These two checks do not exclude each other or the ones above, so one REFER can
                // raise several events in this order.
                if (msg.Contains("holdretrievereq"))
                {
                    string heldCallId = _sipCiscoExtractor.GetHeldCallId(msg);
                    RaiseHoldRetrieveRefer(heldCallId, msg);
                }

                if (msg.Contains("privacyreq"))
                {
                    bool on = _sipCiscoExtractor.GetPrivacy(msg);
                    RaisePrivacyRefer(on);
                }
            }
            catch (Exception ex)
            {
                _logService.Fatal(ex, "Unable to parse notify string " + msg);
            }
        }
        #endregion Event Handlers

        public void SetPrivacy(bool on)
        {
            // Uses the same port-stripped registration domain as the conference requests.
            string adress = AtpInstance.Config.RegDomain.Split(':')[0];
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            // Unlike the conference REFERs, this also sets Expires to 3600 and a Session-ID built
            // from LocalUid.
            AbtoPhoneClass.SetSIPHeaderValue("Expires", "3600");
            AbtoPhoneClass.SetSIPHeaderValue("Session-ID", LocalUid + ";remote=00000000000000000000000000000000");
            AtpInstance.SendRequestRefer(adress, string.Format(PrivacyBody, on ? "on" : "off"));
        }

        public void NotifyLocalCall(string transferCallId, string transferFromTag, string originCallId, string originFromTag, string originToTag)
        {
        }

        #region IDisposable

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override void Dispose(bool disposing)
        {
            // Repeated calls return at once, so base.Dispose runs only on the first call.
            if (_disposed) { return; }
            // Handlers are detached only when disposing is true and the phone object exists.
            // Otherwise only the flag is set and base disposal runs.
            if (disposing && AbtoPhoneClass != null)
            {
                AbtoPhoneClass.OnReceivedRequestUpdate -= Phone_OnReceivedRequestUpdate;
                AbtoPhoneClass.OnPhoneNotify -= Phone_OnPhoneNotify;
                AbtoPhoneClass.OnReceivedRequestRefer -= Phone_OnRequestRefer;
                AbtoPhoneClass.OnReceivedSipNotifyMsg -= Phone_OnReceivedSipNotifyMessage;
                AbtoPhoneClass.OnReceivedSipNotifyMsgInDialog -= Phone_OnReceivedSipNotifyMsgInDialog;
                AbtoPhoneClass.OnRemoteAlerting2 -= Phone_OnRemoteAlerting;
                AbtoPhoneClass.OnReceivedRequestInfo -= Phone_OnOnReceivedRequestInfo;
            }
            _disposed = true;
            base.Dispose(disposing);
        }
        #endregion IDisposable
    }
}
