/*
 * Turns SIP traffic seen by the phone object into call records for a Cisco PBX. Headers are read
 * per line or per connection through AbtoPhoneClass, and XML bodies are cut out of raw request
 * text to parse play-tone, hold-retrieve, privacy, forward-all, bulk-update, status-line,
 * dialog-info and conference messages. Header readers fill SipCallInfo or SipCallUpdateInfo, using
 * the shared helpers ParseCallInfo, AddCallInfoParamters and GetRemoteNumber for the Call-Info and
 * party fields. Notify bodies go through CreateCallNotifyObject first, and then AddRemoteInfo,
 * AddLocalInfo and AddReplacesInfo fill that SipCallNotifyInfo in place. Apart from its constants,
 * the class holds no state of its own beyond the phone object passed to the base class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DrameNix.Common;
using DrameNix.Common.Pbx;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9CallTypes.Pbx.Services.PbxServices;
using C9CallTypes.Pbx.Services.SipServices.Standard;
using System.Xml.Linq;
using BargeConferenceLockedState = DrameNix.Common.Pbx.Models.BargeConferenceLockedState;


namespace C9CallTypes.Pbx.Services.SipServices.Cisco
{
    /// <summary>
    /// Every header read goes through the base class's AbtoPhoneClass, so each result depends on
    /// the headers that object holds for the given line or connection.
    /// </summary>
    public class CiscoSipMessageExtractor : SipMessageExtractor
    {
        #region Constructor
        public CiscoSipMessageExtractor(ICAbtoPhoneClass abtoPhoneClass)
            : base(abtoPhoneClass)
        {
        }
        #endregion Constructor

        #region Fields
        /// <summary>
        /// Element names of Cisco request bodies. The parsers search for "&lt;name&gt;" and
        /// "&lt;/name&gt;" with ordinal IndexOf, so each value must match the body's element name
        /// exactly, case included.
        /// </summary>
        public const string BulkUpdateString = "bulkupdate";
        public const string PrivacyString = "privacyreq";
        public const string PlayToneString = "playtonereq";
        public const string NotifyDisplayString = "notify_display";
        public const string HoldRetrieveString = "holdretrievereq";
        public const string CfwdallUpdateString = "cfwdallupdate";
        #endregion Fields

        #region MediaPathEvent/CallClearedEvent...etc

        /// <summary>
        /// Gets a call message by line and connection.
        /// </summary>
        /// <param name="lineid"></param>
        /// <param name="connectionid"></param>
        /// <param name="extractHeadFrom"></param>
        /// <returns></returns>
        /// <remarks>
        /// Remote-Tag used from the To-Header due to the fact that this is a Outbound call and this gets 
        /// translated to Incoming at the SCAP server as the destination is also a SCAP extension.
        /// </remarks>
        public SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid, string extractHeadFrom)
        {
            // Call-ID is the gate: without it no record is built and the caller gets null.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);

            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            // Extracts the tag that the other destination has in the given header
            var remoteTag = this.AbtoPhoneClass.GetSIPHeaderValueLine(extractHeadFrom, lineid);
            // The tag is trimmed only when the header is present. An empty or missing header is
            // stored as RemoteTag unchanged.
            if (!string.IsNullOrWhiteSpace(remoteTag))
            {
                if (remoteTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    // Keeps the value of the tag parameter, so ";tag=abc" gives "abc". A header
                    // with no '=' is kept whole.
                    remoteTag = GetTagFromHeader(remoteTag);
                }
            }

            //Get the number from the invite header.
            var invite = GetNumberFromInviteHeader(this.AbtoPhoneClass?.GetSIPHeaderValueLine("INVITE", lineid));

            // Call-Info may be null or empty; AddCallInfoParamters then returns early and leaves
            // GlobalCallId, CallInstanceId, Orientation and HuntPilotExtension as the record had
            // them.
            string callInfo = this.AbtoPhoneClass?.GetSIPHeaderValueLine("Call-Info", lineid);
            string toExtension = this.GetToExtension(lineid);
            string fromNumber = this.GetFromExtension(lineid);
            var clitest = this.AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID",lineid);

            // Cli stays empty unless a Remote-Party-ID header exists, and only the result of
            // GetRemotePartyName is kept from it.
            string cli = "";
            if (!String.IsNullOrWhiteSpace(clitest))
            {
                cli = this.GetRemotePartyName(clitest);
            }
           
            var sipCallInfo = new SipCallInfo { ToExtension = toExtension, FromNumber = fromNumber, Line = lineid, CallId = callId, RemoteTag = remoteTag, ConnectionId = connectionid, Cli = cli, InviteNumber = invite};
            // Runs after construction so the Call-Info parameters land on the same object that is
            // returned.
            this.AddCallInfoParamters(sipCallInfo, callInfo);
            return sipCallInfo;
        }

        /// <summary>
        /// Gets a call message by line and connection.
        /// </summary>
        /// <param name="lineid"></param>
        /// <param name="connectionid"></param>
        /// <returns></returns>
        public override SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid)
        {
            // Same Call-ID gate as the three-argument overload. This overload also records the
            // local tag and the Reason header, but no invite number.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);

            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            // To supplies the remote tag and From the local tag, read as the other tag readers do.
            var toTag = this.AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);
            // To supplies the remote tag and From the local tag. Each is trimmed to its tag value
            // only when it contains '='.
            if (!string.IsNullOrWhiteSpace(toTag))
            {
                if (toTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    toTag = GetTagFromHeader(toTag);
                }
            }

            var fromTag = this.AbtoPhoneClass.GetSIPHeaderValueLine("From", lineid);
            if (!string.IsNullOrWhiteSpace(fromTag))
            {
                if (fromTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    fromTag = GetTagFromHeader(fromTag);
                }
            }

            string callInfo = this.AbtoPhoneClass?.GetSIPHeaderValueLine("Call-Info", lineid);
            string toExtension = this.GetToExtension(lineid);
            string fromNumber = this.GetFromExtension(lineid);
            string clitest = this.AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID", lineid);
            // Reason is optional; an empty or missing header is stored as it came.
            string reason = this.AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);
            if (!string.IsNullOrWhiteSpace(reason))
            {
                if (reason.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    // Keeps only the text between the first and the second '=', so
                    // "Q.850;cause=16" gives "16".
                    reason = reason.Split(new[] { '=' })[1];
                }
            }

            string cli = "";
            if (!String.IsNullOrWhiteSpace(clitest))
            {
                cli = this.GetRemotePartyName(clitest);
            }

            var sipCallInfo = new SipCallInfo { ToExtension = toExtension, FromNumber = fromNumber, Line = lineid, CallId = callId, LocalTag = fromTag, RemoteTag = toTag, ConnectionId = connectionid, Cli = cli, Reason = reason};
            this.AddCallInfoParamters(sipCallInfo, callInfo);
            return sipCallInfo;
        }

        /// <summary>
        /// Gets a call update message by line.
        /// </summary>
        /// <param name="lineid"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public SipCallUpdateInfo GetUpdateMessageByLine(int lineid, string msg)
        {
            // Call-ID comes from the line, but Remote-Party-ID and Call-Info are read out of the
            // raw text in msg.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);

            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }
            
            string remotePartyId = this.GetHeaderFromSipMessage(msg, "Remote-Party-ID");
            string callInfo = GetHeaderFromSipMessage(msg, "Call-Info");
            // Without a Remote-Party-ID in msg the update is dropped and null is returned, even
            // when Call-ID is present.
            if (!string.IsNullOrWhiteSpace(remotePartyId))
            {
                // Sample remote-party-id "<sip:15550100@203.0.113.10:5060;user=phone>;party=called;id-type=subscriber;privacy=off;screen=no"
                var remotePartyIcon = GetRemotePartyIcon(remotePartyId);       
                var remotePartyName = GetRemotePartyName(remotePartyId);
                var remotePartyNumber = GetNumberFromUriHeader(remotePartyId);
                // ToExtension is filled from the line's From header, not its To header.
                var toExtension = GetFromExtension(lineid);

                var sipCallUpdateInfo = new SipCallUpdateInfo
                    {
                        CallId = callId, Line = lineid, RemotePartyIcon = remotePartyIcon, RemotePartyId = remotePartyName,
                        RemotePartyNumber = remotePartyNumber, ToExtension = toExtension
                    };
                this.AddCallInfoParamters(sipCallUpdateInfo, callInfo);
                return sipCallUpdateInfo;
            }
            return null;
        }

        /// <summary>
        /// Copies four Call-Info parameters onto the record, using an empty string for any missing
        /// key. A null record or empty header leaves the record as it was. Example:
        /// "&lt;urn:x-cisco-remotecc:callinfo&gt;;orientation=to;call-instance=2" sets Orientation
        /// to "to" and CallInstanceId to "2", and both GlobalCallId and HuntPilotExtension to
        /// empty.
        /// </summary>
        private void AddCallInfoParamters(SipCallInfo sipCallInfo, string callInfoHeader)
        {
            if(string.IsNullOrEmpty(callInfoHeader) || sipCallInfo == null)
            {
                return;
            }
            var callInfoValues = this.ParseCallInfo(callInfoHeader);
            sipCallInfo.GlobalCallId = callInfoValues.ContainsKey("gci")
                ? callInfoValues["gci"]
                : string.Empty;
            sipCallInfo.CallInstanceId = callInfoValues.ContainsKey("call-instance")
                ? callInfoValues["call-instance"]
                : string.Empty;
            sipCallInfo.Orientation = callInfoValues.ContainsKey("orientation")
                ? callInfoValues["orientation"]
                : string.Empty;
            // huntpiloturi holds a URI, so only its number part is kept, through
            // GetNumberFromUriHeader.
            sipCallInfo.HuntPilotExtension = callInfoValues.ContainsKey("huntpiloturi")
                ? GetNumberFromUriHeader(callInfoValues["huntpiloturi"])
                : string.Empty;
        }

        /// <summary>
        /// Gets the call update message by line.
        /// </summary>
        /// <param name="lineid"></param>
        /// <returns></returns>
        public SipCallUpdateInfo GetUpdateMessageByLine(int lineid)
        {
            //Step 1: Get Call ID.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            // Unlike the two-argument overload, there is no Call-ID check: a missing Call-ID is
            // stored as is, and a record is always returned.
            var remotePartyId = string.Empty;
            var remotePartyNumber = string.Empty;

            // Step 2: Get Remote-Party-ID header from SIP
            var remotePartyInfo = this.AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID", lineid);
            // Remote-Party-ID is preferred. When it is empty, the From header supplies the name
            // and number instead; with neither header, both stay empty.
            if (!string.IsNullOrWhiteSpace(remotePartyInfo))
            {
                // Sample remote-party-id "<sip:15550100@203.0.113.10:5060;user=phone>;party=called;id-type=subscriber;privacy=off;screen=no"
                remotePartyId = this.GetRemotePartyName(remotePartyInfo);        
                // GetRemoteNumber keeps the user part of the URI, so the sample above gives
                // "15550100".
                remotePartyNumber = this.GetRemoteNumber(remotePartyInfo);
            }
            else
            {
                var fromValue = this.AbtoPhoneClass?.GetSIPHeaderValueLine("From", lineid);
                if (!string.IsNullOrWhiteSpace(fromValue))
                {
                    remotePartyId = this.GetRemotePartyName(fromValue);
                    remotePartyNumber = this.GetRemoteNumber(fromValue);
                }
            }

            // call-instance is read here as a header name of its own, not parsed out of Call-Info
            // as the other readers do.
            var callInstance = this.AbtoPhoneClass.GetSIPHeaderValueLine("call-instance", lineid);
            var userToTag = this.AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);
            if (!string.IsNullOrWhiteSpace(userToTag))
            {
                if (userToTag.Contains("="))
                {
                    userToTag = GetTagFromHeader(userToTag);
                }
            }
            // LocalTag is always set empty; only the To tag is carried, as RemoteTag.
            return new SipCallUpdateInfo { CallId = callId, LocalTag = "", RemoteTag = userToTag, CallInstanceId = callInstance, RemotePartyId = remotePartyId, RemotePartyNumber = remotePartyNumber };
        }

        /// <summary>
        /// Same steps as GetUpdateMessageByLine(int), but every header is read by connection number
        /// through GetSIPHeaderValueConn.
        /// </summary>
        public SipCallUpdateInfo GetUpdateMessageByConn(int connid)
        {
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);
            var remotePartyId = string.Empty;
            var remotePartyNumber = string.Empty;

            // Step 2: Get Remote-Party-ID header from SIP
            var remotePartyInfo = this.AbtoPhoneClass.GetSIPHeaderValueConn("Remote-Party-ID", connid);
            if (!string.IsNullOrWhiteSpace(remotePartyInfo))
            {
                // Sample remote-party-id "<sip:15550100@203.0.113.10:5060;user=phone>;party=called;id-type=subscriber;privacy=off;screen=no"
                remotePartyId = this.GetRemotePartyName(remotePartyInfo);        
                remotePartyNumber = this.GetRemoteNumber(remotePartyInfo);
            }
            else
            {
                var fromValue = this.AbtoPhoneClass?.GetSIPHeaderValueConn("From", connid);
                if (!string.IsNullOrWhiteSpace(fromValue))
                {
                    remotePartyId = this.GetRemotePartyName(fromValue);
                    remotePartyNumber = this.GetRemoteNumber(fromValue);
                }
            }

            var callInstance = this.AbtoPhoneClass.GetSIPHeaderValueConn("call-instance", connid);
            var userToTag = this.AbtoPhoneClass.GetSIPHeaderValueConn("To", connid);
            if (!string.IsNullOrWhiteSpace(userToTag))
            {
                if (userToTag.Contains("="))
                {
                    userToTag = GetTagFromHeader(userToTag);
                }
            }
            return new SipCallUpdateInfo { CallId = callId, LocalTag = "", RemoteTag = userToTag, CallInstanceId = callInstance, RemotePartyId = remotePartyId, RemotePartyNumber = remotePartyNumber };
        }

        public SipCallInfo GetRedirectCallMessage(string redirectMessage)
        {
            // Redirect from DrameNix with line and connection number. This should be called only for the ACK of the INVITE.

            var line = "Line";
            var status = "Status";
            
            if (redirectMessage.Contains(line))
            {
                var split = redirectMessage.Replace(line, "").Split(new char[] {':'});
                if (split.Length == 2)
                {
                    int connectionId;
                    int.TryParse(split[0].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out connectionId);
                    int lineId;
                    int.TryParse(split[1].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out lineId);
                    var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineId);
                    var toExtension = GetToExtension(lineId);

                    return new SipCallInfo { ToExtension = toExtension, Line = lineId, ConnectionId = connectionId, CallId = callId };
                }
                // Three parts carry a status. The word "Status" is stripped from the first part
                // before the connection number is parsed.
                if (split.Length == 3)
                {
                    // We recieved the event with status and line connection size.
                    int connectionId;
                    int.TryParse(split[0].Replace(status, "").Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out connectionId);
                    int conferenceState;
                    int.TryParse(split[1].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out conferenceState);
                    int lineId;
                    int.TryParse(split[2].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out lineId);
                    var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineId);
                    var toExtension = GetToExtension(lineId);

                    // Status receives the middle number as parsed, or 0 when it is not a number.
                    return new SipCallInfo { ToExtension = toExtension, Line = lineId, ConnectionId = connectionId, CallId = callId, Status = conferenceState };

                }
            }

            return null;
        }

        /// <summary>
        /// For cisco this method will get the call id for which the local user needs to play a beep .
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public string GetCallToPlayTone(string requestMessage, out int beepCount, out string toExtension)
        {
            // beepCount is 2 for DtZipZip, 1 for DtZip and 0 otherwise, compared ignoring case.
            // toExtension is the number from the To header of requestMessage, or empty.
            beepCount = 0;

            var midx = requestMessage.IndexOf($"<{PlayToneString}>", StringComparison.Ordinal);
            // The end index points just past the closing tag: "</playtonereq>" is the 11-character
            // name plus 3 for "</" and ">", so Substring takes the whole element. A missing
            // opening tag makes midx -1, and Substring then throws.
            var eidx = requestMessage.IndexOf($"</{PlayToneString}>", StringComparison.Ordinal) + PlayToneString.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            // tonetype and callid are matched by local name anywhere in the fragment, ignoring
            // namespace and case.
            var toneType = status.DescendantsAndSelf().FirstOrDefault(nd => nd.Name.LocalName.Equals("tonetype", StringComparison.CurrentCultureIgnoreCase));
            if (toneType != null)
            {
                if (toneType.Value.Equals("DtZipZip", StringComparison.CurrentCultureIgnoreCase))
                {
                    beepCount = 2;
                }
                if (toneType.Value.Equals("DtZip", StringComparison.CurrentCultureIgnoreCase))
                {
                    beepCount = 1;
                }
            }
            toExtension = "";
            var to = this.GetHeaderFromSipMessage(requestMessage, "To");
            if (!string.IsNullOrWhiteSpace(to))
            {
                var toExten = this.GetNumberFromUriHeader(to);
                if (!string.IsNullOrWhiteSpace(toExten))
                {
                    toExtension = toExten;
                }
            }
            var callId = status.DescendantsAndSelf().FirstOrDefault(nd => nd.Name.LocalName.Equals("callid", StringComparison.CurrentCultureIgnoreCase));
            // A callid is returned only for busy or reorder tones. Zip tones set beepCount but
            // still return an empty string, as does a missing tonetype or callid.
            if (toneType == null || string.IsNullOrWhiteSpace(callId?.Value))
            {
                return string.Empty;
            }

            if (!toneType.Value.Equals("dtlinebusytone", StringComparison.CurrentCultureIgnoreCase) &&
                !toneType.Value.Equals("dtreordertone", StringComparison.CurrentCultureIgnoreCase))
            {
                return string.Empty;
            }
            return callId.Value;
        }

        /// <summary>
        /// Gets CfwdAll Updates for the lines.
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public IDictionary<string, string> GetLineCfwdallAddress(string requestMessage)
        {
            // Returns linenum, extension and address from a <cfwdallupdate> body, cut out the same
            // way as in GetCallToPlayTone. It returns null when linenumber or fwdaddress is
            // missing, when the message has no To header, or when To yields no number.
            var tag = CfwdallUpdateString;
            var midx = requestMessage.IndexOf($"<{tag}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{tag}>", StringComparison.Ordinal) + tag.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            var cid = status.DescendantsAndSelf().FirstOrDefault(nd => nd.Name.LocalName.Equals("linenumber", StringComparison.CurrentCultureIgnoreCase));
            var address = status.DescendantsAndSelf().FirstOrDefault(nd => nd.Name.LocalName.Equals("fwdaddress", StringComparison.CurrentCultureIgnoreCase));
            if (cid == null || address == null)
            {
                return null;
            }
            var to = this.GetHeaderFromSipMessage(requestMessage, "To");
            if (!string.IsNullOrWhiteSpace(to))
            {
                var toExtension= this.GetNumberFromUriHeader(to);
                if (string.IsNullOrWhiteSpace(toExtension))
                {
                    return null;
                }
                // address was checked for null above, so the ?. here never produces a null value.
                return new Dictionary<string, string> { { "linenum", cid.Value.ToString() }, { "extension", toExtension }, { "address", address?.Value.ToString() } };
            }
            return null;
        }

        /// <summary>
        /// Gets  line info mwi on or off.
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns></returns>
        public List<IDictionary<string, string>> GetBulkUpdateLines2(string requestMessage)
        {
            // Builds one dictionary per contact that has a line attribute; contacts without it are
            // skipped. mwiOn is set to "Yes" only for mwi text "yes" in any case. address is set
            // only when a cfwdallupdate element with a fwdaddress sits under the contact.
            var tag = BulkUpdateString;
            var midx = requestMessage.IndexOf($"<{tag}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{tag}>", StringComparison.Ordinal) + tag.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            // Descendants("contact") matches the full name, namespace and case included.
            // GetBulkUpdateLines instead matches on local name ignoring case.
            var contacts = status.Descendants("contact");
            var lines = new List<IDictionary<string, string>>();
            foreach (var contact in contacts)
            {
                if (contact.Attribute("line") != null)
                {

                    var line = contact.Attribute("line")?.Value;
                    var lineinfo = new Dictionary<string, string> { { "linenum", line } };
                    var mwiStat = contact.Descendants("mwi").FirstOrDefault();
                    if (mwiStat != null)
                    {
                        if (mwiStat.Value.Equals("yes", StringComparison.CurrentCultureIgnoreCase))
                        {
                            lineinfo["mwiOn"] = "Yes";
                        }
                    }

                    var cfwdallUpdates = contact.Descendants(CfwdallUpdateString).FirstOrDefault();
                    if (cfwdallUpdates != null)
                    {
                        var address = cfwdallUpdates.Descendants("fwdaddress").FirstOrDefault();
                        if (address != null)
                        {
                            lineinfo["address"] = address.Value;
                        }
                    }

                    // Lines are added in document order, so the list follows the order of contacts
                    // in the body.
                    lines.Add(lineinfo);
                }
            }
            return lines;
        }

        public string GetCallToNotify(string requestMessage)
        {
            // Returns the first callid text inside <statuslineupdatereq>, or null when there is
            // none. The element is cut out with the same index arithmetic as the other body
            // parsers.
            var tag = "statuslineupdatereq";
            var midx = requestMessage.IndexOf($"<{tag}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{tag}>", StringComparison.Ordinal) + tag.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            var callId = status.DescendantsAndSelf().FirstOrDefault(nd => nd.Name.LocalName.Equals("callid", StringComparison.CurrentCultureIgnoreCase));
            return callId?.Value;
        }

        public Dictionary<string, int> GetBulkUpdateLines(string requestMessage)
        {
            // Maps each line attribute to its count of new voice messages, but only for contacts
            // whose first mwi element reads "yes". Other lines are left out of the result.
            var tag = BulkUpdateString;
            var midx = requestMessage.IndexOf($"<{tag}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{tag}>", StringComparison.Ordinal) + tag.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            // Contacts are found by local name ignoring case, and the root itself counts if it is
            // named contact.
            var contacts = status.DescendantsAndSelf().Where(nd => nd.Name.LocalName.Equals("contact", StringComparison.CurrentCultureIgnoreCase));
            Dictionary<string, int> lines = new Dictionary<string, int>();
            foreach (var contact in contacts)
            {
                var attribute = contact.Attribute("line");
                if (attribute != null)
                {
                    var line = attribute.Value;
                    var mwiStat = contact.Descendants().FirstOrDefault(cud => cud.Name.LocalName.Equals("mwi", StringComparison.CurrentCultureIgnoreCase));
                    if (mwiStat != null)
                    {
                        if (mwiStat.Value.Equals("yes", StringComparison.CurrentCultureIgnoreCase))
                        {
                            bool added = false;
                            // The count comes from the new attribute of the first voice-msg
                            // element. "3" gives 3, while a missing element or a value such as "x"
                            // gives 0.
                            var voiceMsg = contact.Descendants().FirstOrDefault(cud => cud.Name.LocalName.Equals("voice-msg", StringComparison.CurrentCultureIgnoreCase))?.Attribute("new");
                            int newMsgs;
                            if (voiceMsg != null && int.TryParse(voiceMsg.Value, out newMsgs))
                            {
                                // Dictionary.Add throws when two contacts with mwi on carry the
                                // same line value.
                                lines.Add(line, newMsgs);
                                added = true;
                            }
                            if (!added)
                            {
                                lines.Add(line, 0);
                            }
                        }
                    }
                }
            }
            return lines;
        }

        public SipCallBargeInfo GetBargeMessage(int lineId, string message)
        {
            // The whole message is parsed as XML, so it must hold the conference body alone.
            // Call-ID comes from the line.
            var statusXml = XElement.Parse(message);
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineId);
            
            SipCallBargeInfo bargeInfo = new SipCallBargeInfo { CallId = callId };

            // Each section is the first element with that local name anywhere in the document, the
            // root included.
            XElement description    = this.GetElementValue(statusXml, "conference-description");
            XElement state          = this.GetElementValue(statusXml, "conference-state");
            XElement users          = this.GetElementValue(statusXml, "users");

            if (description != null)
            {
                bargeInfo.DisplayText = this.GetElementValue(description, "display-text")?.Value;
                int maxUserCount;
                // MaxUserCount is -1 when maximum-user-count is missing or not a number.
                // CurrentUserCount below follows the same rule.
                bargeInfo.MaxUserCount = int.TryParse(this.GetElementValue(description, "maximum-user-count")?.Value, out maxUserCount) ? maxUserCount : -1;
            }

            if(state != null)
            {
                int currentUserCount;
                bool locked;
                // LockedState is set only when locked parses as true or false, ignoring case;
                // otherwise it keeps the value the object had.
                if(bool.TryParse(this.GetElementValue(state, "locked")?.Value, out locked))
                {
                    bargeInfo.LockedState = locked ? BargeConferenceLockedState.Locked : BargeConferenceLockedState.Unlocked;
                }
                bargeInfo.CurrentUserCount = int.TryParse(this.GetElementValue(state, "user-count")?.Value, out currentUserCount) ? currentUserCount : -1;
            }
            
            if(users != null)
            {
                // Each child of users adds at most one barged user, taken from the first endpoint
                // under it. The number is the user part of the endpoint's entity attribute, so
                // "sip:5550123@host" gives "5550123".
                foreach(XNode node in users.Nodes())
                {
                    XElement endpoints = this.GetElementValue(node as XElement, "endpoint");
                    if(endpoints != null)
                    {
                        string remoteIdentity = this.GetCallInfoFromDialog(endpoints, "entity");
                        string displayText = this.GetElementValue(endpoints, "display-text")?.Value;
                        string status = this.GetElementValue(endpoints, "status")?.Value;

                        bargeInfo.BargedUsers.Add(new BargeUser { DisplayText = displayText, Number = this.GetRemoteNumber(remoteIdentity), Status = status });
                    }
                }
            }

            return bargeInfo;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Number part of the line's To header, via GetNumberFromUriHeader. GetFromExtension does
        /// the same with From.
        /// </summary>
        private string GetToExtension(int line)
        {
            var toValue = this.AbtoPhoneClass.GetSIPHeaderValueLine("To", line);
            return GetNumberFromUriHeader(toValue);
        }

        /// <summary>
        /// Parses a dialog-info notify body into the main dialog record. For a terminated call, the
        /// dialog that replaces it comes back through replaceSipCallNotifyInfo. Returns null when
        /// the text has no dialog-info, no state or no dialog element. replaceSipCallNotifyInfo
        /// stays null unless the terminated branch sets it.
        /// </summary>
        public SipCallNotifyInfo GetNotifyMessage(string notifyMessage, string toExtension, out SipCallNotifyInfo replaceSipCallNotifyInfo)
        {
            var notifyTag = "dialog-info";
            replaceSipCallNotifyInfo = null;
            if (notifyMessage.Contains(notifyTag))
            {
                // The opening tag is matched without its closing '>' so that a dialog-info tag
                // with attributes still matches. The end index adds 3 for "</" and ">".
                var midx = notifyMessage.IndexOf($"<{notifyTag}", StringComparison.Ordinal);
                var eidx = notifyMessage.IndexOf($"</{notifyTag}>", StringComparison.Ordinal) + notifyTag.Length + 3;
                var dialogInfo = XElement.Parse(notifyMessage.Substring(midx, eidx - midx));
                // With exactly two child nodes and the second one confirmed, parsing narrows to
                // that second node. Example: a body with a terminated dialog and then a confirmed
                // one is handled as confirmed from the second. A body with terminated and then
                // early keeps the root, so the first state found, terminated, decides.
                if (dialogInfo.Nodes().Count() == 2)
                {
                    var lastElement = dialogInfo.Nodes().Last() as XElement;
                    var confirmedState = this.GetElementValue(lastElement, "state");
                    if (confirmedState != null && confirmedState.Value.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                    {
                        dialogInfo = lastElement;
                    }
                }
                var state = this.GetElementValue(dialogInfo, "state");
                if (state != null)
                {                    
                    // After narrowing, the node itself matches when it is named dialog, because
                    // the search includes self.
                    var dialog = this.GetElementValue(dialogInfo, "dialog");
                    if (dialog == null)
                    {
                        return null;
                    }
                    var sipCallNotifyInfo = this.CreateCallNotifyObject(dialog, toExtension);
                    if (state.Value.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                    {                        
                        this.AddRemoteInfo(sipCallNotifyInfo, dialog);
                        this.AddLocalInfo(sipCallNotifyInfo, dialog);                        
                        this.AddReplacesInfo(sipCallNotifyInfo, dialog);        

                        // Lock is never null here, since CreateCallNotifyObject falls back to an
                        // empty string. The match is exact and case-sensitive.
                        sipCallNotifyInfo.RemoteLocked = sipCallNotifyInfo.Lock.Equals("remote-locked");

                        // A target element anywhere under dialogInfo marks the call held, unless
                        // it is remote-locked.
                        sipCallNotifyInfo.IsHeld = (this.GetElementValue(dialogInfo, "target") != null && !sipCallNotifyInfo.RemoteLocked);
                    }
                    else if (state.Value.Equals("terminated", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // A terminated dialog has a replacement only when the body holds exactly
                        // two nodes. The second node then fills replaceSipCallNotifyInfo with its
                        // ids and remote identity only.
                        if (dialogInfo.Nodes().Count() != 2)
                        {
                            return sipCallNotifyInfo;
                        }
                        var replace = dialogInfo.LastNode as XElement;
                        // LastNode is null after the cast when the second node is text or a
                        // comment; only the main record is returned then.
                        if (replace == null)
                        {
                            return sipCallNotifyInfo;
                        }
                        replaceSipCallNotifyInfo = this.CreateCallNotifyObject(replace, toExtension);
                        this.AddRemoteInfo(replaceSipCallNotifyInfo, replace);                        
                    }
                    return sipCallNotifyInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the element itself, not its text. It is the first element in document order,
        /// self included, whose local name equals elementTag ignoring case and namespace, or null
        /// when none does.
        /// </summary>
        private XElement GetElementValue(XElement dialogElement, string elementTag)
        {
            return dialogElement
                .DescendantsAndSelf()
                .FirstOrDefault(nd => nd.Name.LocalName.Equals(elementTag, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Number from the To header of a raw message. It is empty for an empty message or a
        /// missing To header.
        /// </summary>
        public string GetNumberFromUri(string notifyMessage)
        {
            if (string.IsNullOrEmpty(notifyMessage))
            {
                return "";
            }

            var uriMsg = GetHeaderFromSipMessage(notifyMessage, "To");

            if (string.IsNullOrWhiteSpace(uriMsg))
            {
                return "";
            }

            return GetNumberFromUriHeader(uriMsg);
        }

        /// <summary>
        /// Returns ui-state from the message's Call-Info header, or null when ParseCallInfo yields
        /// no such key.
        /// </summary>
        public string GetUiState(string updateMessage)
        {
            var callinfo = GetHeaderFromSipMessage(updateMessage, "Call-Info");
            string state;
            ParseCallInfo(callinfo).TryGetValue("ui-state", out state);
            return state;
        }

        /// <summary>
        /// Display text comes from the identity's display attribute and the number from the
        /// identity text. Both are written as empty when remote or identity is missing, overwriting
        /// any earlier values.
        /// </summary>
        private void AddRemoteInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            var number = string.Empty;
            var displayText = string.Empty;
            var remote = this.GetElementValue(dialog, "remote");
            if(remote != null)
            {
                var identity = this.GetElementValue(remote, "identity");
                if(identity != null)
                {
                    displayText = this.GetCallInfoFromDialog(identity, "display");
                    number= this.GetRemoteNumber(identity.Value);
                }
            }
            sipCallNotifySipInfo.RemoteIdentity.DisplayText = displayText;
            sipCallNotifySipInfo.RemoteIdentity.Number = number; 
        }

        /// <summary>
        /// Without a replaces element, ReplacesInfo keeps the null ids set by
        /// CreateCallNotifyObject. A missing child element leaves its id null too.
        /// </summary>
        private void AddReplacesInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            var replaced = this.GetElementValue(dialog, "replaces");
            if (replaced == null)
            {
                return;
            }
            sipCallNotifySipInfo.ReplacesInfo.CallId = this.GetElementValue(replaced, "call-id")?.Value;
            sipCallNotifySipInfo.ReplacesInfo.LocalTag = this.GetElementValue(replaced, "local-tag")?.Value;
            sipCallNotifySipInfo.ReplacesInfo.RemoteTag = this.GetElementValue(replaced, "remote-tag")?.Value;            
        }

        /// <summary>
        /// Keeps the text before the first '@', and then the text after its first ':'; the sample
        /// below gives "5550199". Without '@' the result is empty. A user part with no ':' is kept
        /// whole, any leading '&lt;' included.
        /// </summary>
        private string GetRemoteNumber(string remoteIdentityValue)
        {
            var remoteNumber = string.Empty;
            // Sample From value "<sip:5550199@203.0.113.20:5070>;tag=3dbbafc400010379-3a2837cb"
            if (remoteIdentityValue.Contains("@"))
            {
                remoteNumber = remoteIdentityValue.Split('@')[0];

                if (remoteNumber.Contains(":"))
                {
                    remoteNumber = remoteNumber.Split(':')[1];
                }
            }
            return remoteNumber;
        }

        /// <summary>
        /// Returns the attribute value, or an empty string for a null element or a missing
        /// attribute.
        /// </summary>
        private string GetCallInfoFromDialog(XElement dialogInfo, string element)
        {
            if (dialogInfo?.Attribute(element) != null)
            {
                return dialogInfo.Attribute(element)?.Value;
            }
            return string.Empty;
        }

        private string GetFromExtension(int line)
        {
            var fromValue = this.AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetNumberFromUriHeader(fromValue);
        }
        #endregion

        /// <summary>
        /// Gets a call established info by line.
        /// </summary>
        /// <param name="lineid"></param>
        /// <returns></returns>
        public override SipCallInfo GetCallEstablishedInfoByLine(int lineid)
        {
            // Call-ID is read for the line, and null is returned when it is missing.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            // The tags are read with GetSIPHeaderValue, which takes no line, while Call-ID and
            // Call-Info use the line. From supplies the local tag and To the remote tag.
            var localTag = this.AbtoPhoneClass.GetSIPHeaderValue("From");
            if (!string.IsNullOrWhiteSpace(localTag))
            {
                if (localTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    localTag = GetTagFromHeader(localTag);
                }
            }

            var remoteTag = this.AbtoPhoneClass.GetSIPHeaderValue("To");
            if (!string.IsNullOrWhiteSpace(remoteTag))
            {
                if (remoteTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    remoteTag = GetTagFromHeader(remoteTag);
                }
            }


            // ParseCallInfo returns an empty dictionary unless the Cisco callinfo prefix is
            // present. CallInstanceId and GlobalCallId then come out empty.
            var callInfo = ParseCallInfo(this.AbtoPhoneClass.GetSIPHeaderValueLine("Call-Info", lineid));
            return new SipCallInfo { LocalTag = localTag, RemoteTag = remoteTag, CallId = callId, CallInstanceId = (callInfo.ContainsKey("call-instance") ? callInfo["call-instance"] : string.Empty), GlobalCallId = (callInfo.ContainsKey("gci") ? callInfo["gci"] : string.Empty)};
        }

        /// <summary>
        /// Gets the call established info by connection number.
        /// </summary>
        /// <param name="connid"></param>
        /// <returns></returns>
        public override SipCallInfo GetCallEstablishedInfoByConn(int connid)
        {
            // Same as GetCallEstablishedInfoByLine, but Call-ID and Call-Info are read by
            // connection number. The tags still come from the reader that takes no line.
            var callId = this.AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            var localTag = this.AbtoPhoneClass.GetSIPHeaderValue("From");
            if (!string.IsNullOrWhiteSpace(localTag))
            {
                if (localTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    localTag = GetTagFromHeader(localTag);
                }
            }

            var remoteTag = this.AbtoPhoneClass.GetSIPHeaderValue("To");
            if (!string.IsNullOrWhiteSpace(remoteTag))
            {
                if (remoteTag.Contains("=")) //get the remotetag excluding the tag key - from=>123-43-sdv-asdf 
                {
                    remoteTag = GetTagFromHeader(remoteTag);
                }
            }


            var callInfo = ParseCallInfo(this.AbtoPhoneClass.GetSIPHeaderValueConn("Call-Info", connid));
            return new SipCallInfo { LocalTag = localTag, RemoteTag = remoteTag, CallId = callId, CallInstanceId = (callInfo.ContainsKey("call-instance") ? callInfo["call-instance"] : string.Empty), GlobalCallId = (callInfo.ContainsKey("gci") ? callInfo["gci"] : string.Empty) };
        }

        /// <summary>
        /// Turns a Cisco Call-Info header into key/value pairs. The prefix
        /// "&lt;urn:x-cisco-remotecc:callinfo&gt;;" must be present, or the result is empty; the
        /// prefix and every space are then removed. Example:
        /// "&lt;urn:x-cisco-remotecc:callinfo&gt;; orientation= to; call-instance= 1" gives
        /// orientation "to" and call-instance "1".
        /// </summary>
        private Dictionary<string, string> ParseCallInfo(string callInfoString)
        {
            var callInfoDictionary = new Dictionary<string, string>();

            if(!callInfoString.Contains("<urn:x-cisco-remotecc:callinfo>;"))
            {
                return callInfoDictionary;
            }

            callInfoString = callInfoString.Replace("<urn:x-cisco-remotecc:callinfo>;",string.Empty);
            callInfoString = callInfoString.Replace(" ",string.Empty);

            // Parameters are split only when a ';' remains after the prefix, so a header with a
            // single parameter yields an empty dictionary.
            if (callInfoString.Contains(";"))
            {
                foreach (string keyValue in callInfoString.Split(new[]{';' }))
                {
                    if(keyValue.Contains("="))
                    {
                        string[] valueSplit = keyValue.Split(new[] { '=' });
                        // Pairs with more than one '=' are skipped, and the first value seen for a
                        // repeated key wins.
                        if(valueSplit.Length == 2)
                        {
                            string keyName = valueSplit[0];
                            string keyValueString = valueSplit[1];

                            if (!callInfoDictionary.ContainsKey(keyName))
                            {
                                callInfoDictionary.Add(keyName,keyValueString);
                            }
                        }                        
                    }
                }
            }

            return callInfoDictionary;
        }


        /// <summary>
        /// The local number is not read from the XML; it is the ToExtension passed to
        /// GetNotifyMessage. The display text comes from the display attribute of local/identity,
        /// or stays empty.
        /// </summary>
        private void AddLocalInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            var displayText = string.Empty;
            var local = this.GetElementValue(dialog, "local");
            if (local != null)
            {
                var identity = this.GetElementValue(local, "identity");
                if (identity != null)
                {
                    displayText = this.GetCallInfoFromDialog(identity, "display");
                }
            }
            sipCallNotifySipInfo.LocalIdentity.DisplayText = displayText;
            sipCallNotifySipInfo.LocalIdentity.Number = sipCallNotifySipInfo.ToExtension;
        }

        /// <summary>
        /// Returns the callid text from &lt;holdretrievereq&gt;, or null when the element has no
        /// callid. It returns an empty string when cutting or parsing the body throws, since that
        /// exception is caught and ignored.
        /// </summary>
        public string GetHeldCallId(string requestMessage)
        {
            var callId = string.Empty;
            var midx = requestMessage.IndexOf($"<{HoldRetrieveString}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{HoldRetrieveString}>", StringComparison.Ordinal) + HoldRetrieveString.Length + 3;
            try
            {
              var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
              return GetElementValue(status, "callid")?.Value;
            }
            catch
            {
                // ignored
            }
            return callId;
        }


        public bool GetPrivacy(string requestMessage)
        {
            var midx = requestMessage.IndexOf($"<{PrivacyString}>", StringComparison.Ordinal);
            var eidx = requestMessage.IndexOf($"</{PrivacyString}>", StringComparison.Ordinal) + BulkUpdateString.Length + 3;
            var status = XElement.Parse(requestMessage.Substring(midx, eidx - midx));
            // True only when the status element reads exactly "true", compared case-sensitively.
            return String.Equals(GetElementValue(status, "status").Value, "true");
        }

        /// <summary>
        /// The ids and direction come from attributes of the given element, empty when absent.
        /// state, instance, orientation, lock, duration, ConferenceDisplay and gci come from the
        /// first matching element at or below it, also empty when absent. ReplacesInfo starts with
        /// null ids, for AddReplacesInfo to fill.
        /// </summary>
        private SipCallNotifyInfo CreateCallNotifyObject(XElement dialogInfo, string toExtension)
        {
            var dialogId = GetCallInfoFromDialog(dialogInfo, "id");
            var callId = GetCallInfoFromDialog(dialogInfo, "call-id");
            var remoteTag = GetCallInfoFromDialog(dialogInfo, "remote-tag");
            var localTag = GetCallInfoFromDialog(dialogInfo, "local-tag");
            var direction = GetCallInfoFromDialog(dialogInfo, "direction");
            var state = this.GetElementValue(dialogInfo, "state")?.Value ?? string.Empty;
            var instance = this.GetElementValue(dialogInfo, "instance")?.Value ?? string.Empty;
            var orientation = this.GetElementValue(dialogInfo, "orientation")?.Value ?? string.Empty;
            var @lock = this.GetElementValue(dialogInfo, "lock")?.Value ?? string.Empty;
            var duration = this.GetElementValue(dialogInfo, "duration")?.Value ?? string.Empty;
            var conferenceDisplay = this.GetElementValue(dialogInfo, "ConferenceDisplay")?.Value ?? string.Empty;
            var globalCallId = this.GetElementValue(dialogInfo, "gci")?.Value ?? string.Empty;

            return new SipCallNotifyInfo
            {
                Id = dialogId,
                CallId = callId,
                ToExtension = toExtension,
                RemoteTag = remoteTag,
                LocalTag = localTag,
                Direction = direction,
                State = state,
                CallInstanceId = instance,
                Orientation = orientation,
                Lock = @lock,
                Duration = duration,
                ConferenceDisplay = conferenceDisplay,
                ReplacesInfo = new CallReplacesInfo { CallId = null, LocalTag = null, RemoteTag = null },
                GlobalCallId = globalCallId
            };
        }
    }
}
