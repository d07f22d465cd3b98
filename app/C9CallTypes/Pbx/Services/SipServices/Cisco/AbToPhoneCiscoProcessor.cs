/*
 * Adds Cisco remote call control on top of the standard SIP processor, in both directions. The
 * constructor subscribes to the phone class's events. Each incoming UPDATE, REFER, INFO or NOTIFY
 * is parsed by the Cisco message extractor and turned into a typed event. Outgoing actions first
 * set SIP header values on the phone instance, and only then start a call or send a REFER or
 * NOTIFY carrying a Cisco remotecc XML body, so the headers are in place for that request. Shared
 * state is limited to a set of extensions with a divert in progress, a per-instance UID used in
 * REFER headers, and the dialog version and id counters that feed NOTIFY bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Standard;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9CallTypes.Pbx.Services.SipServices.Standard;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using ICAbtoPhoneClass = DrameNix.Common.Pbx.ICAbtoPhoneClass;

namespace C9CallTypes.Pbx.Services.SipServices.Cisco
{
    /// <summary>
    /// Implements ICiscoSipProcessor by overriding the standard call paths to add Cisco headers. It
    /// also adds handlers that translate Cisco refers and notifies into the events declared below.
    /// </summary>
    public class AbToPhoneCiscoProcessor : AbToPhoneStandardProcessor, ICiscoSipProcessor
    {
        /// <summary>
        /// Played through AbtoPhoneClass.PlayFile when a playtonereq refer names an outgoing number
        /// that has failed as busy.
        /// </summary>
        private const string BusyToneFile = "busy-signal.wav";

        /// <summary>
        /// Created in the constructor over the same phone class. All parsing of incoming SIP text
        /// in this class goes through it.
        /// </summary>
        private readonly CiscoSipMessageExtractor _sipCiscoExtractor;
        /// <summary>
        /// Used here only to show the call-preservation notice raised by in-dialog notifies.
        /// </summary>
        private readonly IPbxErrorService _pbxErrorService;

        /// <summary>
        /// Each event below is raised only through its matching internal virtual Raise method near
        /// the end of the class, which invokes it with a null-conditional call so that having no
        /// subscribers is harmless.
        /// </summary>
        public event Action FailedRefer;
        public event Action<ISipCallInfo> CallCompletedElsewhere;
        public event Action<string, bool, int> MessageWaiting;
        public event Action<string, bool, int> MessageWaitingLineNo;
        public event Action<string, string, string> CfwdExtensionLineUpdate;
        public event Action<ISipCallNotifyInfo> SharedLineActive;
        public event Action<ISipCallNotifyInfo> SharedLineHeld;
        public event Action<ISipCallNotifyInfo, ISipCallNotifyInfo> SharedLineEnded;
        public event Action<ISipCallUpdateInfo> ProcessUpdateMessage;
        public event Action<bool> PrivacyRefer;
        public event Action<string, string> HoldRetrieveRefer;
        public event Action<int> EntranceToneRefer;
        public event Action<int, string> FailedDivert;

        /// <summary>
        /// Set to true by ResumeConferenceN and CancelConferenceN.
        /// </summary>
        private bool _cisco_conf;

        /// <summary>
        /// A GUID in "N"-style form: 32 hex digits with the dashes removed. It is sent as the
        /// Refer-To, Content-Id and Session-ID values of the remotecc REFERs. It is a public
        /// mutable field, which is why each use falls back to an empty string with ?? "".
        /// </summary>
        public string LocalUid = Guid.NewGuid().ToString().Replace("-", "");
        /// <summary>
        /// Divert calls dial this prefix, optionally followed by "-target". The alerting and
        /// clearing handlers recognise a divert call by finding it in ToExtension.
        /// </summary>
        private const string CiscoDivertToPrefix = "x-cisco-serviceuri-cfwdall";
        /// <summary>
        /// Marker strings searched for in notify_display refers to pick the failure codes -1, -3
        /// and -2 passed to OnOutgoingFailed.
        /// </summary>
        private const string MaxBargeString = "€,";
        private const string FailedBargeString = "€)";
        private const string NotActiveKeyString = "€-";
        private const string ConferenceText2 = "€4";
        /// <summary>
        /// From-extensions with a divert call in progress. Added by DivertExtension, removed when
        /// the divert call clears, and emptied on each registration. While an extension is in the
        /// set, entrance tones for it are not raised.
        /// </summary>
        private HashSet<string> _divertExtensions = new HashSet<string>();
        private bool _disposed;

        /// <summary>
        /// Post-incremented into each NOTIFY body, so the first NOTIFY carries version 1 and the
        /// next carries version 2.
        /// </summary>
        private int _dialogVersion = 1;
        /// <summary>
        /// Incremented on every call of the callId overload of ConnectToLine, even when no instance
        /// exists, so the first such call makes it 2. The current value is the dialog id in both
        /// NOTIFY bodies.
        /// </summary>
        private int _dialogId = 1;


        /// <summary>
        /// The handlers wired here are removed again in Dispose. The extractor is built before the
        /// subscriptions so it exists when the first event arrives.
        /// </summary>
        public AbToPhoneCiscoProcessor(ILogService logService, ICAbtoPhoneClass abtoPhoneClass,
            ISipConfigSettings sipConfigSettings,
            IAssemblyService assemblyService, IAppSettingsService appSettingsService, IUserPreferenceCacheService userPreferenceCacheService,
            INetworkConnectivityService networkConnectivityService, IAudioDeviceManager deviceManager, ICallStore callStore, IPbxErrorService pbxErrorService)
            : base(logService, abtoPhoneClass, sipConfigSettings, assemblyService, appSettingsService, userPreferenceCacheService,
                networkConnectivityService, deviceManager, callStore)
        {
            _sipCiscoExtractor = new CiscoSipMessageExtractor(abtoPhoneClass);

            AbtoPhoneClass.OnReceivedRequestUpdate += Phone_OnReceivedRequestUpdate;
            AbtoPhoneClass.OnPhoneNotify += Phone_OnPhoneNotify;
            AbtoPhoneClass.OnReceivedRequestRefer += Phone_OnRequestRefer;
            AbtoPhoneClass.OnReceivedSipNotifyMsg += Phone_OnReceivedSipNotifyMessage;
            AbtoPhoneClass.OnReceivedSipNotifyMsgInDialog += Phone_OnReceivedSipNotifyMsgInDialog;
            AbtoPhoneClass.OnReceivedRequestInfo += Phone_OnOnReceivedRequestInfo;
            _pbxErrorService = pbxErrorService;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void RegisterExtension(string extension, string domain)
        {
            _divertExtensions.Clear();

            AtpInstance.Config.InstId = SipConfigSettings.InstId;
            AtpInstance.Config.SipModel = SipConfigSettings.SipModel;
            AtpInstance.Config.SetRegisterBody(RegisterBody, "multipart/mixed; boundary=uniqueBoundary");
            base.RegisterExtension(extension, domain);
        }

        /// <summary>
        /// The boundary text must match the "boundary=uniqueBoundary" given in SetRegisterBody. The
        /// first part is a bulk register request for all contacts. The second lists the remotecc
        /// options the client advertises: combined status and service control, dialog and presence
        /// subscriptions, join, cfwdall on any line, coaching and out-of-service alarms.
        /// </summary>
        protected const string RegisterBody = @"
--uniqueBoundary
Content-Type: application/x-cisco-remotecc-request+xml
Content-Disposition: session;handling=optional

<?xml version=""1.0"" encoding=""UTF-8""?>
<x-cisco-remotecc-request>
<bulkregisterreq>
<contact all=""true"">
<register></register>
</contact>
</bulkregisterreq>
</x-cisco-remotecc-request>

--uniqueBoundary
Content-Type: application/x-cisco-remotecc-request+xml
Content-Disposition: session;handling=optional

<?xml version=""1.0"" encoding=""UTF-8""?> 
<x-cisco-remotecc-request>
<optionsind>
  <combine max=""6"">
   <remotecc>
    <status></status>
   </remotecc>
  <service-control></service-control>
  </combine>
  <dialog usage=""hook status"">
   <unot></unot>
   <sub></sub>
  </dialog>
  <dialog usage=""shared line"">
   <unot></unot>
   <sub></sub>
  </dialog>
  <presence usage=""blf speed dial"">
   <unot></unot>
   <sub></sub>
  </presence>
  <joinreq></joinreq>
  <cfwdall-anyline></cfwdall-anyline>
  <coaching></coaching>
  <oosalarm></oosalarm>
</optionsind>
</x-cisco-remotecc-request>

--uniqueBoundary--
";

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override int ConnectToLine(string fromExtension, string toExtension, string displayName,
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            var connection = 0;
            if (AtpInstance == null)
            {
                return connection;
            }
            int mixerId = GetMixerId(audioDevice);

            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain + ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            connection = AtpInstance.StartCall3_Mixer(GetDestination(toExtension), fromExtension, mixerId);
            SetConnectionMixer(connection, (AudioDeviceTarget)(-1), audioDevice);
            return connection;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override int DivertExtension(string fromExtension, string toExtension)
        {
            int connection = 0;
            if (AtpInstance == null)
            {
                return connection;
            }
            _divertExtensions.Add(fromExtension);
            var toExtentionString = CiscoDivertToPrefix;
            if (!string.IsNullOrEmpty(toExtension))
            {
                toExtentionString += '-' + toExtension;
            }

            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + fromExtension + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain + ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            connection = AtpInstance.StartCall3(toExtentionString, fromExtension);
            return connection;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual int ConnectToLine(string fromExtension, string toExtension, string displayName,
            string callId, string localTag, string remoteTag,
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            var connection = 0;
            _dialogId++;
            if (AtpInstance == null)
            {
                return connection;
            }
            AtpInstance.SetSIPHeaderValue("!Call-ID", callId);
            AtpInstance.SetSIPHeaderValue("!FromTag", localTag);
            if (!string.IsNullOrEmpty(remoteTag))
            {
                AtpInstance.SetSIPHeaderValue("!ToTag", remoteTag);
            }
            int mixerId = GetMixerId(audioDevice);

            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + fromExtension + "@" + SipConfigSettings.Domain + ">;party=calling;id-type=subscriber;privacy=off;screen=yes");

            connection = AtpInstance.StartCall3_Mixer(GetDestination(toExtension), fromExtension, mixerId);
            return connection;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void HoldCall(int line)
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>");
            base.HoldCall(line);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice = (AudioDeviceTarget)(-1),
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>");
            base.ResumeCall(line, conn, preAudioDevice, audioDevice);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void HoldTransfer(int line)
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>; reason= transfer");
            base.HoldCall(line);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice = (AudioDeviceTarget)(-1),
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>; reason= transfer");
            base.ResumeTransfer(line, conn, preAudioDevice, audioDevice);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void HoldConference(int line)
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:hold>; reason= conference");
            base.HoldCall(line);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public override void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice = (AudioDeviceTarget)(-1),
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            AtpInstance?.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:resume>; reason= conference");
            base.ResumeConference(line, conn, preAudioDevice, audioDevice);
        }

        /// <summary>
        /// Placeholders {0} to {2} take the primary dialog's call id, local tag and remote tag.
        /// Placeholders {3} to {5} take the consult dialog's. This body sends the Conference
        /// softkey event.
        /// </summary>
        protected const string ResumeConferenceBody = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<x-cisco-remotecc-request>
<softkeyeventmsg>
  <softkeyevent>Conference</softkeyevent>
  <dialogid>
    <callid>{0}</callid>
    <localtag>{1}</localtag>
    <remotetag>{2}</remotetag>
  </dialogid>
  <linenumber>0</linenumber>
  <participantnum>0</participantnum>
  <consultdialogid>
    <callid>{3}</callid>
    <localtag>{4}</localtag>
    <remotetag>{5}</remotetag>
  </consultdialogid>
  <state>false</state>
  <joindialogid>
    <callid></callid>
    <localtag></localtag>
    <remotetag></remotetag>
  </joindialogid>
  <eventdata>
    <invocationtype>explicit</invocationtype>
  </eventdata>
  <userdata></userdata>
  <softkeyid>0</softkeyid>
  <applicationid>0</applicationid>
</softkeyeventmsg>
</x-cisco-remotecc-request>
";

[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void ResumeConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _cisco_conf = true;
            var localhost = AtpInstance.Config.RegDomain.Split(new[] {':'})[0];
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            var body = string.Format(ResumeConferenceBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2);
            AtpInstance.SendRequestRefer(localhost, body);
        }

        /// <summary>
        /// Same layout as the conference body, but it sends the Cancel softkey. Placeholder {6}
        /// takes the invocation type.
        /// </summary>
        protected const string CancelExclusiveHoldBody = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<x-cisco-remotecc-request>
<softkeyeventmsg>
  <softkeyevent>Cancel</softkeyevent>
  <dialogid>
    <callid>{0}</callid>
    <localtag>{1}</localtag>
    <remotetag>{2}</remotetag>
  </dialogid>
  <linenumber>0</linenumber>
  <participantnum>0</participantnum>
  <consultdialogid>
    <callid>{3}</callid>
    <localtag>{4}</localtag>
    <remotetag>{5}</remotetag>
  </consultdialogid>
  <state>false</state>
  <joindialogid>
    <callid></callid>
    <localtag></localtag>
    <remotetag></remotetag>
  </joindialogid>
  <eventdata>
    <invocationtype>{6}</invocationtype>
  </eventdata>
  <userdata></userdata>
  <softkeyid>0</softkeyid>
  <applicationid>0</applicationid>
</softkeyeventmsg>
</x-cisco-remotecc-request>
";
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void CancelConferenceN(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            _cisco_conf = true;
            var localhost = AtpInstance.Config.RegDomain.Split(new[] {':'})[0];
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            var body = string.Format(CancelExclusiveHoldBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2, "explicit");
            AtpInstance.SendRequestRefer(localhost, body);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void CancelTransfer(int line, string callId1, string localTag1, string remoteTag1, string callId2, string localTag2, string remoteTag2)
        {
            var localhost = AtpInstance.Config.RegDomain.Split(new[] {':'})[0];
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            var body = string.Format(CancelExclusiveHoldBody, callId1, localTag1, remoteTag1, callId2, localTag2, remoteTag2, "implicit");
            AtpInstance.SendRequestRefer(localhost, body);
        }

        /// <summary>
        /// Placeholders: {0} is the version, {1} the entity URI, {2} the dialog id, {3} and {4} the
        /// new call's call id and local tag, and {5} to {7} the primary call's tags, which is
        /// marked as held for transfer.
        /// </summary>
        protected const string NotifyTryingBody = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<dialog-info xmlns:call=""urn:x-cisco:parmams:xml:ns:dialog-info:dialog:callinfo-dialog"" version=""{0}"" state=""partial"" entity=""{1}"">
<dialog id=""{2}"" call-id=""{3}"" local-tag=""{4}""><state>trying</state><call:primary call-id=""{5}"" local-tag=""{6}"" remote-tag=""{7}""><hold-reason>transfer</hold-reason></call:primary></dialog>
</dialog-info>";

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual void NotifyTransferTrying(string extension, string newCallId, string newLocalTag, string primaryCallId, string primaryLocalTag, string primaryRemoteTag)
        {
            var notifyMsgBody = string.Format(NotifyTryingBody, _dialogVersion++, "sip:" + extension + "@" + SipConfigSettings.Domain, _dialogId, newCallId, newLocalTag, primaryCallId, primaryLocalTag, primaryRemoteTag);
            AtpInstance.SendRequestNotify("sip:" + extension + "@" + SipConfigSettings.Domain, notifyMsgBody);
        }

        /// <summary>
        /// Placeholders {0} to {4} match the trying body, but this body reports the dialog as
        /// terminated and has no primary element.
        /// </summary>
        protected const string NotifyTerminateBody = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<dialog-info xmlns:call=""urn:x-cisco:parmams:xml:ns:dialog-info:dialog:callinfo-dialog"" version=""{0}"" state=""partial"" entity=""{1}""><dialog id=""{2}"" call-id=""{3}"" local-tag=""{4}""><state>terminated</state></dialog></dialog-info>";

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual void NotifyTransferDone(string extension, string callId, string localTag)
        {
            var notifyMsgBody = string.Format(NotifyTerminateBody, _dialogVersion++, "sip:" + extension + "@" + SipConfigSettings.Domain, _dialogId, callId, localTag);
            AtpInstance.SendRequestNotify("sip:" + extension + "@" + SipConfigSettings.Domain, notifyMsgBody);
        }


        /// <summary>
        /// For example, callId "abc", newLocalTag "t2" and localTag "t1" format to
        /// "abc;to-tag=t2;from-tag=t1".
        /// </summary>
        protected const string ReferBody = "{0};to-tag={1};from-tag={2}";

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual void ReferTransfer(string callId, string newLocalTag, string localTag)
        {
            AtpInstance.SetSIPHeaderValue("!ReferToReplaces", string.Format(ReferBody, callId, newLocalTag, localTag));
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual int AcceptSharedLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName,
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            int mixerId = GetMixerId(audioDevice);
            AtpInstance.SetSIPHeaderValue("Replaces", callId + ";to-tag=" + localTag + ";from-tag=" + remoteTag);
            AtpInstance.SetSIPHeaderValue("Remote-Party-ID",
                "\"" + displayName + "\" <sip:" + extension + "@" + SipConfigSettings.Domain + ">;party=calling;id-type=subscriber;privacy=off;screen=yes");
            return AtpInstance.StartCall3_Mixer(GetDestination(connectTo), extension, mixerId);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public virtual int BargeLine(string extension, string connectTo, string callId, string localTag, string remoteTag, string displayName,
            AudioDeviceTarget audioDevice = (AudioDeviceTarget)(-1))
        {
            int mixerId = GetMixerId(audioDevice);
            AtpInstance.SetSIPHeaderValue("Call-Info", "<urn:x-cisco-remotecc:cbarge>");
            AtpInstance.SetSIPHeaderValue("join", callId + ";from-tag=" + remoteTag + ";to-tag=" + localTag);
            return AtpInstance.StartCall3_Mixer(GetDestination(connectTo), extension, mixerId);
        }

        internal override void Phone_OnIncomingCall2(string addrfrom, string addrto, int connectionid, int lineid)
        {
            var incomingCallMessage = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid, "From");
            if (incomingCallMessage == null)
                return;
            RaiseIncomingCall(incomingCallMessage);
        }

        internal override void Phone_OnRemoteAlerting(int connectionid, int lineid, int responsecode, string reasonmsg)
        {
            var outgoingCallMessage = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid);
            if (outgoingCallMessage == null)
                return;

            if (outgoingCallMessage.ToExtension.Contains(CiscoDivertToPrefix))
            {
                return;
            }
            OnOutgoingTrying(outgoingCallMessage);

            AbtoPhoneClass?.SetCurrentLine(lineid);

            if (responsecode == 180)
            {
                StartPlayBackLine(lineid);
            }
        }

        internal override void Phone_OnClearedConnection(int connectionid, int lineid, int status)
        {
            StopPlayBackLine(lineid);
            var pbxCallMessage = _sipCiscoExtractor.GetCallMessageByLineAndConnection(lineid, connectionid);
            _logService.Info($"ucID={pbxCallMessage?.CallId}, extension={pbxCallMessage?.FromNumber}, toNumber={pbxCallMessage?.ToExtension}, StatusCode={status}, Reason={pbxCallMessage?.Reason}");
            if (pbxCallMessage == null)
            {
                return;
            }

            // A cleared divert call leaves the divert set. For a 404 status it raises
            // FailedDivert, and in every case it ends here without raising a normal clear.
            if (pbxCallMessage.ToExtension.Contains(CiscoDivertToPrefix))
            {
                _divertExtensions.Remove(pbxCallMessage.FromNumber);
                if (status == 404)
                {
                    // For example, "x-cisco-serviceuri-cfwdall-2001" yields "2001"; the bare
                    // prefix, a divert without a target, yields an empty message.
                    var errMessage = pbxCallMessage.ToExtension.Length > CiscoDivertToPrefix.Length + 1
                        ? pbxCallMessage.ToExtension.Substring(CiscoDivertToPrefix.Length + 1)
                        : string.Empty;
                    RaiseFailedDivert(status, errMessage);
                }
                return;
            }

            // A Reason header containing "Call completed elsewhere" raises CallCompletedElsewhere
            // instead of the normal cleared event.
            var reasonTxt = AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);
            if (!string.IsNullOrWhiteSpace(reasonTxt) && reasonTxt.Contains("Call completed elsewhere"))
            {
                RaiseCallCompletedElsewhere(pbxCallMessage);
                return;
            }
            RaiseClearedConnection(pbxCallMessage, status, lineid);
        }

        internal override void Phone_OnEstablishedCall(string msg, int connectionId, int lineid)
        {
            var establishCallMessage = _sipCiscoExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (establishCallMessage == null)
                return;
            var pbxUpdateMessage = _sipCiscoExtractor.GetUpdateMessageByLine(lineid);
            if (pbxUpdateMessage != null)
            {
                establishCallMessage.ToExtension = pbxUpdateMessage.RemotePartyNumber;
                establishCallMessage.Cli = pbxUpdateMessage.RemotePartyId;
            }

            StopPlayBackLine(lineid);
            RaiseCallEstablished(establishCallMessage);
        }

        internal void Phone_OnReceivedSipNotifyMessage(string sipnotifymsgstr)
        {
            if (string.IsNullOrEmpty(sipnotifymsgstr))
            {
                return;
            }
            try
            {
                var extension = _sipCiscoExtractor.GetNumberFromUri(sipnotifymsgstr);

                if (sipnotifymsgstr.Contains("Messages-Waiting"))
                {
                    if (sipnotifymsgstr.Contains("Messages-Waiting: no"))
                    {
                        RaiseMessageWaiting(extension, false, 0);
                    }
                    else if (sipnotifymsgstr.Contains("Messages-Waiting: yes"))
                    {
                        bool done = false;
                        // Only the first number is used: "Voice-Message: 3/10 (1/2)" raises a
                        // count of 3. A "yes" notify that fails the match or the parse still
                        // raises waiting with a count of 0.
                        Regex regEx = new Regex(@"Voice-Message: (\d+)\/(\d+) \((\d+)\/(\d+)\)");
                        var m = regEx.Match(sipnotifymsgstr);
                        int messages;
                        if (m.Success && Int32.TryParse(m.Groups[1].Value, out messages))
                        {
                            RaiseMessageWaiting(extension, true, messages);
                            done = true;
                        }
                        if (!done)
                        {
                            RaiseMessageWaiting(extension, true, 0);
                        }
                    }
                    return;
                }

                SipCallNotifyInfo notify;
                // The out parameter carries a second notify, which is passed only to
                // SharedLineEnded as the replacing call. States other than confirmed and
                // terminated raise nothing.
                var notifyMessage = _sipCiscoExtractor.GetNotifyMessage(sipnotifymsgstr, extension, out notify);
                if (notifyMessage != null)
                {
                    if (notifyMessage.State.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (notifyMessage.IsHeld)
                        {
                            RaiseSharedLineHeld(notifyMessage);
                        }
                        else
                        {
                            RaiseSharedLineActive(notifyMessage);
                        }
                    }
                    else if (notifyMessage.State.Equals("terminated", StringComparison.CurrentCultureIgnoreCase))
                    {
                        RaiseSharedLineEnded(notifyMessage, notify);
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Fatal(e, "Unable to parse notify string " + sipnotifymsgstr);
            }

        }

        private void Phone_OnReceivedSipNotifyMsgInDialog(int connectionId, int lineId, string sipnotifymsgstr)
        {
            if (string.IsNullOrEmpty(sipnotifymsgstr))
            {
                return;
            }
            if (sipnotifymsgstr.Contains("action=call-preservation"))
            {
                _pbxErrorService.ShowError(@"The other participant on the call has lost connection to the server. This call has been switched to preservation mode. You will not have access to your regular features for this call.", false, "");
            }
        }

        internal void Phone_OnPhoneNotify(string message)
        {
            var transferFailurePrefixText = "Redirect Success. Connection:";
            var transferSuccessPrefixText = "Redirect Failure. Connection:";
            if (!message.Contains(transferSuccessPrefixText))
            {
                return;
            }

            message = message.Replace(transferSuccessPrefixText, "");
            message = message.Replace(transferFailurePrefixText, "");

            var pbxCallMessage = _sipCiscoExtractor.GetRedirectCallMessage(message);
            if (pbxCallMessage == null)
            {
                return;
            }

            RaiseTransferFailed(pbxCallMessage);
        }

        internal void Phone_OnReceivedRequestUpdate(int connectionid, int lineid, string msg)
        {
            var pbxUpdateMessage = _sipCiscoExtractor.GetUpdateMessageByLine(lineid, msg);
            if (pbxUpdateMessage == null)
                return;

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
                RaiseUpdateCli(pbxUpdateMessage);
            }
        }

        internal void Phone_OnOnReceivedRequestInfo(int connectionId, int lineId, string contentType, string body)
        {
            try
            {
                _sipCiscoExtractor.GetBargeMessage(lineId, body);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to parse info message messageBody=" + body);
            }
        }

        internal void Phone_OnRequestRefer(int connectionid, int lineid, string msg)
        {
            if (string.IsNullOrEmpty(msg))
            {
                return;
            }
            try
            {
                if (msg.Contains("playtonereq"))
                {
                    int count = 0;
                    string messageNumber;
                    var outgoingNumber = _sipCiscoExtractor.GetCallToPlayTone(msg, out count, out messageNumber);
                    // An entrance tone is raised only for counts 1 or 2, and only if the message's
                    // number has no divert in progress. When an outgoing number is present, that
                    // call fails with 486 and the busy file plays.
                    if ((count == 1) || (count == 2))
                    {
                        if(!_divertExtensions.Contains(messageNumber))
                            RaiseEntranceToneRefer(count);
                    }
                    if (string.IsNullOrWhiteSpace(outgoingNumber))
                    {
                        return;
                    }
                    OnOutgoingFailed(outgoingNumber, 486);
                    AbtoPhoneClass.PlayFile(BusyToneFile);
                    return;
                }
                if (msg.Contains("cfwdallupdate"))
                {
                    var lineAddresses = _sipCiscoExtractor.GetLineCfwdallAddress(msg);
                    if (lineAddresses != null)
                    {
                        var lineNum = String.Empty;
                        var address = String.Empty;
                        var extension = String.Empty;
                        // The non-short-circuit & makes all three lookups run before the test. The
                        // update is raised only when all three keys exist and the extension is not
                        // blank.
                        if (lineAddresses.TryGetValue("linenum", out lineNum) & lineAddresses.TryGetValue("address", out address) & lineAddresses.TryGetValue("extension", out extension))
                        {
                            if (!string.IsNullOrWhiteSpace(extension))
                            {
                                RaiseCfwdExtensionLineUpdate(extension, address, lineNum);
                            }
                        }
                    }
                }
                if (msg.Contains("notify_display"))
                {
                    var outgoingNumber = _sipCiscoExtractor.GetCallToNotify(msg);
                    // With a number, the marker strings select failure codes -1, -2 or -3, and
                    // anything else gives 481. Without a number, FailedRefer is raised instead.
                    if (!string.IsNullOrEmpty(outgoingNumber))
                    {
                        if (msg.Contains(MaxBargeString))
                        {
                            OnOutgoingFailed(outgoingNumber, -1);
                        }
                        else if (msg.Contains(NotActiveKeyString))
                        {
                            OnOutgoingFailed(outgoingNumber, -2);
                        }
                        else if (msg.Contains(FailedBargeString))
                        {
                            OnOutgoingFailed(outgoingNumber, -3);
                        }
                        else
                        {
                            OnOutgoingFailed(outgoingNumber, 481);
                        }
                    }
                    else
                    {
                        RaiseFailedRefer();
                        if (msg.Contains(FailedBargeString))
                        {
                            _logService.Debug("Sip server error 500 should follow.");
                        }
                    }
                    return;
                }

                if (msg.Contains("bulkupdate"))
                {
                    var lineUpdates = _sipCiscoExtractor.GetBulkUpdateLines2(msg);
                    if (lineUpdates != null && lineUpdates.Count > 0)
                    {
                        // Before the per-line entries, a reset notice with "allExtensions" and
                        // line "0" is raised. Each line that has both linenum and address is then
                        // sent as "byLineNo".
                        RaiseCfwdExtensionLineUpdate("allExtensions", "", "0");

                        foreach (var lineUpdate in lineUpdates)
                        {
                            var lineNum = String.Empty;
                            var address = String.Empty;
                            if (lineUpdate.TryGetValue("linenum", out lineNum) & lineUpdate.TryGetValue("address", out address))
                            {
                                RaiseCfwdExtensionLineUpdate("byLineNo", address, lineNum);
                            }
                        }
                    }

                    // This runs even when no forward lines were found. It raises message-waiting
                    // as true for each line number and count that the extractor returns.
                    foreach (var keyValuePair in _sipCiscoExtractor.GetBulkUpdateLines(msg))
                    {
                        RaiseMessageWaitingLineNo(keyValuePair.Key, true, keyValuePair.Value);
                    }
                }

                if (msg.Contains("holdretrievereq"))
                {
                    var callid = _sipCiscoExtractor.GetHeldCallId(msg);
                    RaiseHoldRetrieveRefer(callid, msg);
                }
                if (msg.Contains("privacyreq"))
                {
                    var on = _sipCiscoExtractor.GetPrivacy(msg);
                    RaisePrivacyRefer(on);
                }
            }
            catch (Exception e)
            {
                _logService.Fatal(e, "Unable to parse notify string " + msg);
            }
        }

        /// <summary>
        /// Each internal virtual Raise method only forwards to its event, which lets derived types
        /// intercept or replace the notification.
        /// </summary>
        internal virtual void RaiseHoldRetrieveRefer(string callid, string msg)
        {
            HoldRetrieveRefer?.Invoke(callid, msg);
        }

        internal virtual void RaiseEntranceToneRefer(int count)
        {
            EntranceToneRefer?.Invoke(count);
        }

        internal virtual void RaisePrivacyRefer(bool on)
        {
            PrivacyRefer?.Invoke(on);
        }

        internal virtual void RaiseFailedRefer()
        {
            FailedRefer?.Invoke();
        }

        internal virtual void RaiseFailedDivert(int status, string msg)
        {
            FailedDivert?.Invoke(status, msg);
        }

        internal virtual void RaiseCallCompletedElsewhere(SipCallInfo message)
        {
            CallCompletedElsewhere?.Invoke(message);
        }

        internal virtual void RaiseMessageWaitingLineNo(string lineNo, bool messageWaiting, int newMessages)
        {
            MessageWaitingLineNo?.Invoke(lineNo, messageWaiting, newMessages);
        }

        internal virtual void RaiseCfwdExtensionLineUpdate(string extension, string address, string linenum)
        {
            CfwdExtensionLineUpdate?.Invoke(extension, address, linenum);
        }

        internal virtual void RaiseMessageWaiting(string toExtension, bool messageWaiting, int newMessages)
        {
            MessageWaiting?.Invoke(toExtension, messageWaiting, newMessages);
        }

        internal virtual void RaiseSharedLineActive(SipCallNotifyInfo message)
        {
            SharedLineActive?.Invoke(message);
        }

        internal virtual void RaiseSharedLineHeld(SipCallNotifyInfo message)
        {
            SharedLineHeld?.Invoke(message);
        }

        internal virtual void RaiseSharedLineEnded(SipCallNotifyInfo notifyMessage, SipCallNotifyInfo replaceSipCallNotify)
        {
            SharedLineEnded?.Invoke(notifyMessage, replaceSipCallNotify);
        }

        internal virtual void RaiseUpdateCli(SipCallUpdateInfo info)
        {
            ProcessUpdateMessage?.Invoke(info);
        }

        /// <summary>
        /// Placeholder {0} receives "on" or "off". The dialog fields are left empty.
        /// </summary>
        protected const string PrivacyBody = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<x-cisco-remotecc-request>
  <linekeyeventmsg>
   <linekeyevent>privacy</linekeyevent>
   <status>{0}</status>
   <dialogid>
       <callid></callid>
       <localtag></localtag>
       <remotetag></remotetag>
   </dialogid>
   <linekeynumber>0</linekeynumber>
  </linekeyeventmsg>
</x-cisco-remotecc-request>";

        public void SetPrivacy(bool on)
        {
            var localhost = AtpInstance.Config.RegDomain.Split(new[] {':'})[0];
            AbtoPhoneClass.SetSIPHeaderValue("Require", "norefersub");
            AbtoPhoneClass.SetSIPHeaderValue("Refer-To", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Content-Id", LocalUid ?? "");
            AbtoPhoneClass.SetSIPHeaderValue("Date", DateTime.Now.ToString("r"));
            AbtoPhoneClass.SetSIPHeaderValue("Expires", "3600");
            AbtoPhoneClass.SetSIPHeaderValue("Session-ID", LocalUid + ";remote=00000000000000000000000000000000");
            AtpInstance.SendRequestRefer(localhost, string.Format(PrivacyBody, on ? "on" : "off"));
        }

        public void NotifyLocalCall(string transferCallId, string transferFromTag, string originCallId, string originFromTag, string originToTag)
        {
        }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                if (AbtoPhoneClass != null)
                {
                    AbtoPhoneClass.OnReceivedRequestUpdate -= Phone_OnReceivedRequestUpdate;
                    AbtoPhoneClass.OnPhoneNotify -= Phone_OnPhoneNotify;
                    AbtoPhoneClass.OnReceivedRequestRefer -= Phone_OnRequestRefer;
                    AbtoPhoneClass.OnReceivedSipNotifyMsg -= Phone_OnReceivedSipNotifyMessage;
                    AbtoPhoneClass.OnReceivedSipNotifyMsgInDialog -= Phone_OnReceivedSipNotifyMsgInDialog;
                    AbtoPhoneClass.OnRemoteAlerting2 -= Phone_OnRemoteAlerting;
                    AbtoPhoneClass.OnReceivedRequestInfo -= Phone_OnOnReceivedRequestInfo;
                }
            }
            _disposed = true;
            base.Dispose(disposing);
        }



    }
}
