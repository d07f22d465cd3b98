/*
 * Turns the headers of active lines or connections, read through the phone object, and raw SIP
 * message text into call, update, notify, barge and line-state objects for a Cisco-style call
 * control flow. Header-based methods ask AbtoPhoneClass for values by line or connection id,
 * reduce tag headers with GetTagFromHeader, and fill SipCallInfo or SipCallUpdateInfo. Call-Info
 * parameters are parsed by ParseCallInfo into extra fields. Request-body methods cut an XML
 * element out of the raw message by its opening and closing tag and parse it with LINQ to XML.
 * They then find elements through GetElementValue, which matches local names ignoring case. Dialog
 * notifications are built by CreateCallNotifyObject and then completed by AddRemoteInfo,
 * AddLocalInfo and AddReplacesInfo, depending on dialog state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using DalbeDex.Common.Components.Services.SipServices.Standard;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.Services.SipServices.Cisco
{
    /// <summary>
    /// Extends SipMessageExtractor, whose AbtoPhoneClass and header helpers such as
    /// GetHeaderFromSipMessage, GetNumberFromUriHeader, GetRemotePartyName and GetTagFromHeader are
    /// used throughout. The class declares only constants itself, so all state lives in the base
    /// and the phone object.
    /// </summary>
    public class CiscoSipMessageExtractor : SipMessageExtractor
    {
        /// <summary>
        /// Element names searched for in raw request bodies. Each is wrapped as "&lt;name&gt;" and
        /// "&lt;/name&gt;" to cut the XML fragment out, so a closing tag always spans the name
        /// length plus 3, for example 13 characters for "&lt;/bulkupdate&gt;".
        /// </summary>
        public const string BulkUpdateString = "bulkupdate";
        public const string PrivacyString = "privacyreq";
        public const string PlayToneString = "playtonereq";
        public const string NotifyDisplayString = "notify_display";
        public const string HoldRetrieveString = "holdretrievereq";
        /// <summary>
        /// Besides marking a top-level call forward request, this name is also looked up as a child
        /// element of each contact in GetBulkUpdateLines2.
        /// </summary>
        public const string CfwdallUpdateString = "cfwdallupdate";

        /// <summary>
        /// Passes the phone object to the base class, which exposes it as AbtoPhoneClass for every
        /// header lookup here.
        /// </summary>
        public CiscoSipMessageExtractor(ICAbtoPhoneClass abtoPhoneClass) : base(abtoPhoneClass)
        {
        }

        /// <summary>
        /// Trying to extract number from sip message for incomming calls as they don't have extended data
        /// sent in header.
        /// </summary>
        public SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid, string extractHeadFrom)
        {
            // Without a Call-ID on the line there is no call to describe, so null is returned
            // before any other header is read.
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            // The header named by the caller supplies the tag, which is stored as RemoteTag;
            // unlike the two-argument overload, no LocalTag or Reason is set here. A value without
            // "=" is kept whole.
            string localTag = AbtoPhoneClass.GetSIPHeaderValueLine(extractHeadFrom, lineid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(localTag) && localTag.Contains("="))
            {
                // Keeps the value of the tag parameter. For example "x;tag=ab12" gives "ab12".
                localTag = GetTagFromHeader(localTag);
            }

            // The INVITE number is read only in this overload and stored as InviteNumber.
            string number = GetNumberFromInviteHeader(AbtoPhoneClass?.GetSIPHeaderValueLine("INVITE", lineid));
            string callInfoHeader = AbtoPhoneClass?.GetSIPHeaderValueLine("Call-Info", lineid);

            // ToExtension comes from the line's To header and FromNumber from its From header,
            // both reduced to a number by GetNumberFromUriHeader.
            var toExtension = GetToExtension(lineid);
            var fromExtension = GetFromExtension(lineid);

            var remotePartyHeader = AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID", lineid);

            // Cli stays an empty string, not null, when the line has no Remote-Party-ID header.
            var cli = "";
            if (!string.IsNullOrWhiteSpace(remotePartyHeader))
            {
                //We alreayd have our tag, so the direction as in whose number has been sent is the other party.
                //do not check for presentation as this informaiton has bene sent now, so we can modify it as required.           
                cli = GetRemotePartyName(remotePartyHeader);
            }

            var ciscoCallInfo = new SipCallInfo
            {
                ToExtension = toExtension,
                FromNumber = fromExtension,
                Line = lineid,
                CallId = callId,
                RemoteTag = localTag,
                ConnectionId = connectionid,
                Cli = cli,
                InviteNumber = number
            };
            // Fills GlobalCallId, CallInstanceId, Orientation and HuntPilotExtension from
            // Call-Info; with no Call-Info header these fields keep whatever the object was built
            // with.
            AddCallInfoParamters(ciscoCallInfo, callInfoHeader);
            return ciscoCallInfo;
        }

        public override SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid)
        {
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            // To supplies the remote tag and From the local tag. Each is passed to
            // GetTagFromHeader only when it contains "=", otherwise the raw header value is kept.
            string remoteTag = AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(remoteTag) && remoteTag.Contains("="))
            {
                remoteTag = GetTagFromHeader(remoteTag);
            }

            string localTag = AbtoPhoneClass.GetSIPHeaderValueLine("From", lineid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(localTag) && localTag.Contains("="))
            {
                localTag = GetTagFromHeader(localTag);
            }

            string callInfoHeader = AbtoPhoneClass?.GetSIPHeaderValueLine("Call-Info", lineid);

            var toExtension = GetToExtension(lineid);
            var fromExtension = GetFromExtension(lineid);

            var remotePartyHeader = AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID", lineid);
            var reason = AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(reason) && reason.Contains("="))
            {
                // Keeps only the text after the first "=" and before any second one:
                // "SIP;cause=200" splits into "SIP;cause" and "200", giving "200".
                reason = reason.Split('=')[1];
            }

            var cli = "";
            if (!string.IsNullOrWhiteSpace(remotePartyHeader))
            {
                //We alreayd have our tag, so the direction as in whose number has been sent is the other party.
                //do not check for presentation as this informaiton has bene sent now, so we can modify it as required.
                cli = GetRemotePartyName(remotePartyHeader);
            }


            // This overload sets both tags and Reason but not InviteNumber, which only the
            // three-argument overload reads.
            var ciscoCallInfo = new SipCallInfo
            {
                ToExtension = toExtension,
                FromNumber = fromExtension,
                Line = lineid,
                CallId = callId,
                LocalTag = localTag,
                RemoteTag = remoteTag,
                ConnectionId = connectionid,
                Cli = cli,
                Reason = reason
            };
            AddCallInfoParamters(ciscoCallInfo, callInfoHeader);
            return ciscoCallInfo;
        }

        public SipCallUpdateInfo GetUpdateMessageByLine(int lineid, string msg)
        {
            // Call-ID comes from the line, but Remote-Party-ID and Call-Info are taken from the
            // raw msg text, so the update reflects the message passed in.
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            var remotePartyIdHeader = GetHeaderFromSipMessage(msg, "Remote-Party-ID");
            var callInfoHeader = GetHeaderFromSipMessage(msg, "Call-Info");
            // An update is produced only when msg carries a Remote-Party-ID header; otherwise null
            // is returned even though a Call-ID exists.
            if (!string.IsNullOrWhiteSpace(remotePartyIdHeader))
            {
                var remotePartyAvatarUrl = GetRemotePartyIcon(remotePartyIdHeader);
                var remotePartyName = GetRemotePartyName(remotePartyIdHeader);
                var remotePartyNumber = GetNumberFromUriHeader(remotePartyIdHeader);

                // ToExtension here is filled from the line's From header, not from To.
                var toExtension = GetFromExtension(lineid);

                var updateInfo = new SipCallUpdateInfo()
                {
                    CallId = callId, Line = lineid, RemotePartyIcon = remotePartyAvatarUrl,
                    RemotePartyId = remotePartyName, RemotePartyNumber = remotePartyNumber, ToExtension = toExtension
                };

                // A SipCallUpdateInfo is accepted where SipCallInfo is expected, so update objects
                // get the same Call-Info fields as call objects.
                AddCallInfoParamters(updateInfo, callInfoHeader);

                return updateInfo;
            }

            return null;
        }

        /// <summary>
        /// Copies four Call-Info parameters onto the call info, and huntpiloturi is reduced to a
        /// number. Each missing key becomes an empty string rather than null. Nothing changes on a
        /// null or empty header or a null target.
        /// </summary>
        private void AddCallInfoParamters(SipCallInfo sipCallInfo, string callInfoHeader)
        {
            if (string.IsNullOrEmpty(callInfoHeader) || sipCallInfo == null)
            {
                return;
            }

            var extraParamters = ParseCallInfo(callInfoHeader);

            sipCallInfo.GlobalCallId = extraParamters.ContainsKey("gci") ? extraParamters["gci"] : string.Empty;
            sipCallInfo.CallInstanceId = extraParamters.ContainsKey("call-instance")
                ? extraParamters["call-instance"]
                : string.Empty;
            sipCallInfo.Orientation = extraParamters.ContainsKey("orientation")
                ? extraParamters["orientation"]
                : string.Empty;

            sipCallInfo.HuntPilotExtension = extraParamters.ContainsKey("huntpiloturi")
                ? GetNumberFromUriHeader(extraParamters["huntpiloturi"])
                : string.Empty;
        }

        public SipCallUpdateInfo GetUpdateMessageByLine(int lineid)
        {
            // Unlike the message-based overload, a missing Call-ID is not checked, so a new object
            // is always returned, possibly with a null or empty CallId.
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            var remotePartyId = string.Empty;
            var remotePartyNumber = string.Empty;
            // Remote-Party-ID is preferred, and when it is absent the From header supplies name
            // and number. Through GetRemoteNumber, "<sip:1001@host>;party=calling" splits at "@"
            // to "<sip:1001" and then at ":" to "1001".
            var remotePartyIdHeader = AbtoPhoneClass.GetSIPHeaderValueLine("Remote-Party-ID", lineid);
            if (!string.IsNullOrWhiteSpace(remotePartyIdHeader))
            {
                remotePartyId = GetRemotePartyName(remotePartyIdHeader);
                remotePartyNumber = GetRemoteNumber(remotePartyIdHeader);
            }
            else
            {
                var fromHeader = AbtoPhoneClass?.GetSIPHeaderValueLine("From", lineid);
                if (!string.IsNullOrWhiteSpace(fromHeader))
                {
                    remotePartyId = GetRemotePartyName(fromHeader);
                    remotePartyNumber = GetRemoteNumber(fromHeader);
                }
            }

            // call-instance is requested as a header name on the line, not parsed out of Call-Info
            // as the other methods do.
            string instanceId = AbtoPhoneClass.GetSIPHeaderValueLine("call-instance", lineid);

            //10.0 has some problem. Because of the reset all the Units go off sync, because the remote tag 
            //can be same across two unitys
            string remoteTag = AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(remoteTag) && remoteTag.Contains("="))
            {
                remoteTag = GetTagFromHeader(remoteTag);
            }

            // LocalTag is always empty here; only RemoteTag, taken from To, identifies the dialog.
            return new SipCallUpdateInfo()
            {
                CallId = callId, LocalTag = "", RemoteTag = remoteTag, CallInstanceId = instanceId,
                RemotePartyId = remotePartyId, RemotePartyNumber = remotePartyNumber
            };
        }

        public SipCallUpdateInfo GetUpdateMessageByConn(int connid)
        {
            // Same steps as GetUpdateMessageByLine(int), but every header is read by connection id
            // through GetSIPHeaderValueConn.
            var callId = AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);
            var remotePartyId = string.Empty;
            var remotePartyNumber = string.Empty;
            var remotePartyIdHeader = AbtoPhoneClass.GetSIPHeaderValueConn("Remote-Party-ID", connid);
            if (!string.IsNullOrWhiteSpace(remotePartyIdHeader))
            {
                remotePartyId = GetRemotePartyName(remotePartyIdHeader);
                remotePartyNumber = GetRemoteNumber(remotePartyIdHeader);
            }
            else
            {
                var fromHeader = AbtoPhoneClass?.GetSIPHeaderValueConn("From", connid);
                if (!string.IsNullOrWhiteSpace(fromHeader))
                {
                    remotePartyId = GetRemotePartyName(fromHeader);
                    remotePartyNumber = GetRemoteNumber(fromHeader);
                }
            }

            string instanceId = AbtoPhoneClass.GetSIPHeaderValueConn("call-instance", connid);

            //10.0 has some problem. Because of the reset all the Units go off sync, because the remote tag 
            //can be same across two unitys
            string remoteTag = AbtoPhoneClass.GetSIPHeaderValueConn("To", connid);
            //10.0 has a problem where the header might contain the name
            if (!string.IsNullOrWhiteSpace(remoteTag) && remoteTag.Contains("="))
            {
                remoteTag = GetTagFromHeader(remoteTag);
            }

            return new SipCallUpdateInfo()
            {
                CallId = callId, LocalTag = "", RemoteTag = remoteTag, CallInstanceId = instanceId,
                RemotePartyId = remotePartyId, RemotePartyNumber = remotePartyNumber
            };
        }

        public SipCallInfo GetRedirectCallMessage(string redirectMessage)
        {
            const string lineWord = "Line";
            const string statusWord = "Status";
            // Only a message containing "Line" is handled and anything else gives null; a null
            // message throws on Contains.
            if (redirectMessage.Contains(lineWord))
            {
                var tempData = redirectMessage.Replace(lineWord, "").Split(':');

                //This is the normal case.
                if (tempData.Length == 2)
                {
                    int.TryParse(tempData[0].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture,
                        out int connectionId);
                    int.TryParse(tempData[1].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int line);
                    var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", line);

                    var toExtension = GetToExtension(line);
                    return new SipCallInfo
                    {
                        ToExtension = toExtension,
                        Line = line,
                        ConnectionId = connectionId,
                        CallId = callId
                    };
                }
                else if (tempData.Length == 3)
                {
                    // With three parts, the first also has "Status" removed and becomes the
                    // connection id, the middle part becomes Status and the last is the line. Any
                    // other part count falls through to null.
                    int.TryParse(tempData[0].Replace(statusWord, "").Trim(), NumberStyles.Integer,
                        CultureInfo.CurrentCulture, out int connectionId);
                    int.TryParse(tempData[1].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int id);
                    int.TryParse(tempData[2].Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out int line);
                    var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", line);

                    var toExtension = GetToExtension(line);
                    return new SipCallInfo
                    {
                        ToExtension = toExtension,
                        Line = line,
                        ConnectionId = connectionId,
                        CallId = callId,
                        Status = id
                    };
                }
            }

            return null;
        }

        public string GetCallToPlayTone(string requestMessage, out int beepCount, out string toExtension)
        {
            // beepCount ends as 2 for DtZipZip, 1 for DtZip and 0 for any other or missing tone
            // type, compared with current-culture case-insensitive rules.
            beepCount = 0;
            // If the opening playtonereq tag is missing, startIndex is -1 and Substring throws
            // ArgumentOutOfRangeException, which is not caught here.
            var startIndex = requestMessage.IndexOf("<" + PlayToneString + ">", StringComparison.Ordinal);
            // The added 3 covers "</" and ">": "</playtonereq>" is 11 + 3 = 14 characters, so the
            // cut ends just after the closing tag.
            var endIndex = requestMessage.IndexOf("</" + PlayToneString + ">", StringComparison.Ordinal) +
                           PlayToneString.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var playToneRequestElement = XElement.Parse(xmlStr);

            var toneTypeElement = playToneRequestElement.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals("tonetype", StringComparison.CurrentCultureIgnoreCase));
            if (toneTypeElement != null)
            {
                if (toneTypeElement.Value.Equals("DtZipZip", StringComparison.CurrentCultureIgnoreCase))
                {
                    beepCount = 2;
                }

                if (toneTypeElement.Value.Equals("DtZip", StringComparison.CurrentCultureIgnoreCase))
                {
                    beepCount = 1;
                }
            }

            // toExtension is set from the To header number whenever one is found, even when the
            // method returns an empty call id.
            toExtension = "";
            //we need to look at the message to decide.
            var toHeaderValue = GetHeaderFromSipMessage(requestMessage, "To");
            if (!string.IsNullOrWhiteSpace(toHeaderValue))
            {
                var toExtractedNumber = GetNumberFromUriHeader(toHeaderValue);
                if (!string.IsNullOrWhiteSpace(toExtractedNumber))
                {
                    toExtension = toExtractedNumber;
                }
            }

            //Callid
            var callIdElement = playToneRequestElement.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals("callid", StringComparison.CurrentCultureIgnoreCase));

            // A call id is returned only for the busy or reorder tone types, so a DtZip request
            // sets beepCount but returns an empty string.
            if (toneTypeElement == null || string.IsNullOrWhiteSpace(callIdElement?.Value))
            {
                return "";
            }

            if (!toneTypeElement.Value.Equals("dtlinebusytone", StringComparison.CurrentCultureIgnoreCase) &&
                !toneTypeElement.Value.Equals("dtreordertone", StringComparison.CurrentCultureIgnoreCase))
            {
                return "";
            }

            return callIdElement.Value;
        }

        public IDictionary<string, string> GetLineCfwdallAddress(string requestMessage)
        {
            var command = CfwdallUpdateString;
            var startIndex = requestMessage.IndexOf("<" + command + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + command + ">", StringComparison.Ordinal) + command.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var cfwdallNode = XElement.Parse(xmlStr);

            var lineElement = cfwdallNode.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals("linenumber", StringComparison.CurrentCultureIgnoreCase));
            var fwdAddElement = cfwdallNode.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals("fwdaddress", StringComparison.CurrentCultureIgnoreCase));
            // Both linenumber and fwdaddress must exist; an empty fwdaddress element still counts
            // and yields an empty address.
            if (lineElement == null || fwdAddElement == null)
            {
                return null;
            }

            // Without a To header, or without a number in it, the result is null; otherwise the
            // dictionary holds linenum, extension and address keys.
            var toHeaderValue = GetHeaderFromSipMessage(requestMessage, "To");
            if (!string.IsNullOrWhiteSpace(toHeaderValue))
            {
                var toExtension = GetNumberFromUriHeader(toHeaderValue);
                if (string.IsNullOrWhiteSpace(toExtension))
                {
                    return null;
                }

                return new Dictionary<string, string>
                {
                    {"linenum", lineElement.Value.ToString()},
                    {"extension", toExtension},
                    {"address", fwdAddElement?.Value.ToString()}
                };
            }

            return null;
        }

        public List<IDictionary<string, string>> GetBulkUpdateLines2(string requestMessage)
        {
            var command = BulkUpdateString;
            var startIndex = requestMessage.IndexOf("<" + command + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + command + ">", StringComparison.Ordinal) + command.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var bulkUpdateNode = XElement.Parse(xmlStr);

            // Descendants("contact") matches the exact name with no namespace, so unlike
            // GetBulkUpdateLines a differently cased or namespaced contact element is not found.
            var contactElements = bulkUpdateNode.Descendants("contact");
            List<IDictionary<string, string>> bulkUpdateReqLines = new List<IDictionary<string, string>>();
            foreach (var element in contactElements)
            {
                // Contacts without a line attribute are skipped. Each kept contact adds one
                // dictionary with linenum, plus mwiOn "Yes" when its mwi text is yes in any case,
                // and address when a nested fwdaddress exists.
                if (element.Attribute("line") != null)
                {
                    var lineNumber = element.Attribute("line")?.Value;
                    Dictionary<string, string> lineStates = new Dictionary<string, string> {{"linenum", lineNumber}};
                    //mwi also on it seam.
                    var mwiElement = element.Descendants("mwi").FirstOrDefault();
                    if (mwiElement != null && mwiElement.Value.Equals("yes", StringComparison.CurrentCultureIgnoreCase))
                    {
                        lineStates["mwiOn"] = "Yes";
                    }

                    // if callfwdall is on then it seam this item is present,
                    //I could not find a case when set, so took this from CAbto
                    var cfwdallElement = element.Descendants(CfwdallUpdateString).FirstOrDefault();
                    if (cfwdallElement != null)
                    {
                        var fwdAddElement = cfwdallElement.Descendants("fwdaddress").FirstOrDefault();
                        if (fwdAddElement != null)
                        {
                            lineStates["address"] = fwdAddElement.Value;
                        }
                    }

                    bulkUpdateReqLines.Add(lineStates);
                }
            }

            return bulkUpdateReqLines;
        }

        public string GetCallToNotify(string requestMessage)
        {
            var statusLineUpdate = "statuslineupdatereq";
            // Uses the same tag-cutting approach on statuslineupdatereq: 19 characters plus 3
            // spans the closing tag. Returns null when no callid element is present.
            var startIndex = requestMessage.IndexOf("<" + statusLineUpdate + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + statusLineUpdate + ">", StringComparison.Ordinal) +
                           statusLineUpdate.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var lineStatusElement = XElement.Parse(xmlStr);
            //Callid
            return lineStatusElement.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals("callid", StringComparison.CurrentCultureIgnoreCase))?.Value;
        }

        /// <summary>
        /// Parses the bulk update to get if contact is on or off.
        /// </summary>
        /// <param name="requestMessage"></param>
        /// <returns>Dictionary where key as line number value as new voice message count</returns>
        public Dictionary<string, int> GetBulkUpdateLines(string requestMessage)
        {
            var command = BulkUpdateString;
            var startIndex = requestMessage.IndexOf("<" + command + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + command + ">", StringComparison.Ordinal) + command.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var bulkUpdateNode = XElement.Parse(xmlStr);

            // Contacts are matched by local name ignoring case at any depth, the root included.
            var contactNodes = bulkUpdateNode.DescendantsAndSelf().Where(nd =>
                nd.Name.LocalName.Equals("contact", StringComparison.CurrentCultureIgnoreCase));

            var lineWithState = new Dictionary<string, int>();
            foreach (var element in contactNodes)
            {
                var lineAttribute = element.Attribute("line");
                if (lineAttribute != null)
                {
                    string lineNumber = lineAttribute.Value;
                    //Check the mwiElement
                    var mwiElement = element.Descendants().FirstOrDefault(nd =>
                        nd.Name.LocalName.Equals("mwi", StringComparison.CurrentCultureIgnoreCase));
                    // Only lines whose mwi says yes enter the result. The value is the voice-msg
                    // element's "new" attribute when it parses as an integer, else 0; for contact
                    // line="2" with mwi yes and voice-msg new="3", the entry is "2" mapped to 3.
                    if (mwiElement != null && mwiElement.Value.Equals("yes", StringComparison.CurrentCultureIgnoreCase))
                    {
                        bool addedToCollection = false;
                        //Attribute for voice message count
                        var voiceMsgElement = element.Descendants().FirstOrDefault(nd =>
                            nd.Name.LocalName.Equals("voice-msg", StringComparison.CurrentCultureIgnoreCase));
                        var voiceMsgAttribute = voiceMsgElement?.Attribute("new");
                        if (voiceMsgAttribute != null)
                        {
                            if (int.TryParse(voiceMsgAttribute.Value, out var voiceMsgCount))
                            {
                                // Dictionary.Add throws ArgumentException if the same line number
                                // appears twice with mwi on.
                                lineWithState.Add(lineNumber, voiceMsgCount);
                                addedToCollection = true;
                            }
                        }

                        if (!addedToCollection)
                        {
                            lineWithState.Add(lineNumber, 0);
                        }
                    }
                }
            }

            return lineWithState;
        }

        public SipCallBargeInfo GetBargeMessage(int lineId, string message)
        {
            // The whole message must be well-formed XML or XElement.Parse throws; the Call-ID
            // comes from the line, not the XML.
            XElement xmlMessage = XElement.Parse(message);
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineId);
            SipCallBargeInfo sipBargeInfo = new SipCallBargeInfo {CallId = callId};
            // Each lookup takes the first matching element at any depth of the message, while the
            // later lookups for display-text, counts and locked search only inside the element
            // found here.
            var conferenceDescription = GetElementValue(xmlMessage, "conference-description");
            var conferenceState = GetElementValue(xmlMessage, "conference-state");
            var bargedUsers = GetElementValue(xmlMessage, "users");

            if (conferenceDescription != null)
            {
                sipBargeInfo.DisplayText = GetElementValue(conferenceDescription,
                    "display-text")?.Value;
                // MaxUserCount and CurrentUserCount become -1 when the element is missing or not
                // an integer; LockedState is left unset unless locked parses as a boolean.
                sipBargeInfo.MaxUserCount =
                    int.TryParse(
                        GetElementValue(conferenceDescription, "maximum-user-count")?.Value,
                        out var maxUserCount)
                        ? maxUserCount
                        : -1;
            }

            if (conferenceState != null)
            {
                bool lockState;
                if (bool.TryParse(GetElementValue(conferenceState, "locked")?.Value,
                    out lockState))
                {
                    sipBargeInfo.LockedState = lockState
                        ? BargeConferenceLockedState.ConferenceLocked
                        : BargeConferenceLockedState.ConferenceUnLocked;
                }

                sipBargeInfo.CurrentUserCount =
                    int.TryParse(GetElementValue(conferenceState, "user-count")?.Value,
                        out var currentUserCount)
                        ? currentUserCount
                        : -1;
            }

            if (bargedUsers != null)
            {
                // Each child node of users is treated as one user, and only those with an endpoint
                // add a BargeUser. The number comes from the endpoint's entity attribute, so
                // "sip:1001@host" gives "1001", and a missing attribute gives an empty string.
                foreach (var bargedUser in bargedUsers.Nodes())
                {
                    var endpoint = GetElementValue(bargedUser as XElement, "endpoint");
                    if (endpoint != null)
                    {
                        var dialogElement = GetCallInfoFromDialog(endpoint, "entity");
                        string displayText =
                            GetElementValue(endpoint, "display-text")?.Value;
                        string userStatus = GetElementValue(endpoint, "status")?.Value;

                        sipBargeInfo.BargedUsers.Add(new BargeUser
                        {
                            DisplayText = displayText, Number = GetRemoteNumber(dialogElement), Status = userStatus
                        });
                    }
                }
            }

            return sipBargeInfo;
        }

        /// <summary>
        /// Reduces the line's To header to its number through the base helper.
        /// </summary>
        private string GetToExtension(int line)
        {
            var toHeaderValue = AbtoPhoneClass.GetSIPHeaderValueLine("To", line);
            return GetNumberFromUriHeader(toHeaderValue);
        }

        public SipCallNotifyInfo GetNotifyMessage(string notifyMessage, string toExtension,
            out SipCallNotifyInfo replaceSipCallNotifyInfo)
        {
            string dialogInfoString = "dialog-info";
            replaceSipCallNotifyInfo = null;
            // Returns null when the message has no dialog-info, no state element or no dialog
            // element. The out value is set only for a terminated state with two child nodes.
            if (notifyMessage.Contains(dialogInfoString))
            {
                // The opening tag is searched without ">" so that attributes on dialog-info still
                // match; "</dialog-info>" is 11 + 3 = 14 characters.
                var startIndex = notifyMessage.IndexOf("<" + dialogInfoString, StringComparison.Ordinal);
                var endIndex = notifyMessage.IndexOf("</" + dialogInfoString + ">", StringComparison.Ordinal) +
                               dialogInfoString.Length + 3;
                var xmlStr = notifyMessage.Substring(startIndex, endIndex - startIndex);
                //Sometimes there would be confirmed and early their will be lesser number of dialogInfo, so pick the later one
                var dialogInfo = XElement.Parse(xmlStr);
                // With exactly two child nodes, the second replaces the root as the search scope
                // only when its first state is confirmed. Nodes() counts every child node, not
                // only elements.
                if (dialogInfo.Nodes().Count() == 2)
                {
                    if (dialogInfo.Nodes().Last() is XElement lastNode)
                    {
                        var stateElem = GetElementValue(lastNode, "state");
                        if (stateElem != null &&
                            stateElem.Value.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                        {
                            dialogInfo = lastNode;
                        }
                    }
                }

                // state is the first state element in document order within the scope, so while
                // the root is kept it belongs to the first dialog.
                var state = GetElementValue(dialogInfo, "state");

                if (state != null)
                {
                    // GetElementValue includes the element itself, so when the scope was narrowed
                    // to a dialog, that same dialog is returned.
                    var dialog = GetElementValue(dialogInfo, "dialog");
                    if (dialog == null)
                    {
                        return null;
                    }

                    // Any state other than confirmed or terminated, such as early, returns the
                    // object with only the fields set by CreateCallNotifyObject.
                    var sipCallNotifySipInfo = CreateCallNotifyObject(dialog, toExtension);
                    if (state.Value.Equals("confirmed", StringComparison.CurrentCultureIgnoreCase))
                    {
                        AddRemoteInfo(sipCallNotifySipInfo, dialog);
                        AddLocalInfo(sipCallNotifySipInfo, dialog);

                        //The below will be sent in the confirmed messages in transfer
                        AddReplacesInfo(sipCallNotifySipInfo, dialog);
                        // Lock is never null because CreateCallNotifyObject defaults it to an
                        // empty string. IsHeld requires a target element somewhere in the scope
                        // and a lock other than remote-locked.
                        sipCallNotifySipInfo.RemoteLocked = sipCallNotifySipInfo.Lock.Equals("remote-locked");
                        sipCallNotifySipInfo.IsHeld = GetElementValue(dialogInfo, "target") != null &&
                                                      !sipCallNotifySipInfo.RemoteLocked;
                    }

                    //This is a special case where the message is changed a little bit. The xml will also have a confirmed dialog as well
                    else if (state.Value.Equals("terminated", StringComparison.CurrentCultureIgnoreCase))
                    {
                        //If there is one more dialog then it will have the information about the call beign transferred.
                        if (dialogInfo.Nodes().Count() != 2)
                        {
                            //Else just terminate information is sent new replacesInfo
                            return sipCallNotifySipInfo;
                        }

                        //Get the info about the call to be tranferred.
                        if (!(dialogInfo.LastNode is XElement replacesDialog))
                        {
                            return sipCallNotifySipInfo;
                        }

                        // The second dialog becomes replaceSipCallNotifyInfo with its basic fields
                        // and remote identity only, while the returned object is still the
                        // terminated first dialog.
                        replaceSipCallNotifyInfo = CreateCallNotifyObject(replacesDialog, toExtension);
                        AddRemoteInfo(replaceSipCallNotifyInfo, replacesDialog);
                    }

                    return sipCallNotifySipInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the element, not its value: the first element, the start element included, whose
        /// local name equals elementTag ignoring case, or null if none matches.
        /// </summary>
        private XElement GetElementValue(XElement dialogElement, string elementTag)
        {
            return dialogElement.DescendantsAndSelf().FirstOrDefault(nd =>
                nd.Name.LocalName.Equals(elementTag, StringComparison.CurrentCultureIgnoreCase));
        }

        public string GetNumberFromUri(string notifyMessage)
        {
            // Returns an empty string for a null or empty message or a missing To header,
            // otherwise the number taken from To.
            if (string.IsNullOrEmpty(notifyMessage))
            {
                return "";
            }

            var toHeaderValue = GetHeaderFromSipMessage(notifyMessage, "To");
            if (string.IsNullOrWhiteSpace(toHeaderValue))
            {
                return "";
            }

            return GetNumberFromUriHeader(toHeaderValue);
        }

        public string GetUiState(string updateMessage)
        {
            // Returns the ui-state Call-Info parameter, or null when it is absent, since
            // TryGetValue leaves a string out value null.
            string callInfoHeader = GetHeaderFromSipMessage(updateMessage, "Call-Info");
            var extraInfoHeaderParams = ParseCallInfo(callInfoHeader);
            string uiStateId;
            extraInfoHeaderParams.TryGetValue("ui-state", out uiStateId);
            return uiStateId;
        }

        private void AddRemoteInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            string remoteNumber = string.Empty;
            string remoteIdentityDisplayText = string.Empty;
            // Display text comes from the identity's display attribute and the number from its
            // text. Both are written in every case and fall back to empty strings when remote or
            // identity is missing.
            var remote = GetElementValue(dialog, "remote");
            if (remote != null)
            {
                var identity = GetElementValue(remote, "identity");
                if (identity != null)
                {
                    remoteIdentityDisplayText = GetCallInfoFromDialog(identity, "display");
                    remoteNumber = GetRemoteNumber(identity.Value);
                }
            }

            sipCallNotifySipInfo.RemoteIdentity.DisplayText = remoteIdentityDisplayText;
            sipCallNotifySipInfo.RemoteIdentity.Number = remoteNumber;
        }

        private void AddReplacesInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            // Fills the replaces call id and tags only when a replaces element exists; missing
            // children leave those fields null.
            var replaces = GetElementValue(dialog, "replaces");
            if (replaces == null)
            {
                return;
            }

            sipCallNotifySipInfo.ReplacesInfo.CallId = GetElementValue(replaces, "call-id")?.Value;
            sipCallNotifySipInfo.ReplacesInfo.LocalTag = GetElementValue(replaces, "local-tag")?.Value;
            sipCallNotifySipInfo.ReplacesInfo.RemoteTag = GetElementValue(replaces, "remote-tag")?.Value;
        }

        private string GetRemoteNumber(string remoteIdentityValue)
        {
            string remoteNumber = string.Empty;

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
        /// Reads an attribute of the given element; a null element or an absent attribute gives an
        /// empty string.
        /// </summary>
        private string GetCallInfoFromDialog(XElement dialogInfo, string element)
        {
            if (dialogInfo?.Attribute(element) != null)
            {
                return dialogInfo.Attribute(element)?.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Reduces the line's From header to its number through the base helper.
        /// </summary>
        private string GetFromExtension(int line)
        {
            var fromHeaderValue = AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetNumberFromUriHeader(fromHeaderValue);
        }

        public override SipCallInfo GetCallEstablishedInfoByLine(int lineid)
        {
            // Call-ID and Call-Info are read for the line, but From and To below go through
            // GetSIPHeaderValue, which takes no line id.
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            //All the time near end has drop the call, so we won't know what will be line state, so read from
            //both the end.
            string localTag = AbtoPhoneClass.GetSIPHeaderValue("From");
            if (!string.IsNullOrWhiteSpace(localTag) && localTag.Contains("="))
            {
                localTag = GetTagFromHeader(localTag);
            }

            string remoteTag = AbtoPhoneClass.GetSIPHeaderValue("To");
            if (!string.IsNullOrWhiteSpace(remoteTag) && remoteTag.Contains("="))
            {
                remoteTag = GetTagFromHeader(remoteTag);
            }

            // Only call-instance and gci are taken from Call-Info here, and missing keys give
            // empty strings.
            var callInfo = ParseCallInfo(AbtoPhoneClass.GetSIPHeaderValueLine("Call-Info", lineid));
            return new SipCallInfo
            {
                LocalTag = localTag,
                RemoteTag = remoteTag,
                CallId = callId,
                CallInstanceId = callInfo.ContainsKey("call-instance") ? callInfo["call-instance"] : string.Empty,
                GlobalCallId = callInfo.ContainsKey("gci") ? callInfo["gci"] : string.Empty
            };
        }

        public override SipCallInfo GetCallEstablishedInfoByConn(int connid)
        {
            // Same as the line version, with Call-ID and Call-Info read by connection id; the tags
            // are still read through GetSIPHeaderValue without an id.
            var callId = AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);
            if (string.IsNullOrWhiteSpace(callId))
            {
                return null;
            }

            //All the time near end has drop the call, so we won't know what will be line state, so read from
            //both the end.
            string localTag = AbtoPhoneClass.GetSIPHeaderValue("From");
            if (!string.IsNullOrWhiteSpace(localTag) && localTag.Contains("="))
            {
                localTag = GetTagFromHeader(localTag);
            }

            string remoteTag = AbtoPhoneClass.GetSIPHeaderValue("To");
            if (!string.IsNullOrWhiteSpace(remoteTag) && remoteTag.Contains("="))
            {
                remoteTag = GetTagFromHeader(remoteTag);
            }

            var callInfo = ParseCallInfo(AbtoPhoneClass.GetSIPHeaderValueConn("Call-Info", connid));
            return new SipCallInfo
            {
                LocalTag = localTag, RemoteTag = remoteTag, CallId = callId,
                CallInstanceId = callInfo.ContainsKey("call-instance") ? callInfo["call-instance"] : string.Empty,
                GlobalCallId = callInfo.ContainsKey("gci") ? callInfo["gci"] : string.Empty
            };
        }

        /// <summary>
        /// Splits a Call-Info value into key and value pairs:
        /// "&lt;urn:x-cisco-remotecc:callinfo&gt;; orientation=to; gci=1-2" loses its prefix and
        /// all spaces, becoming "orientation=to;gci=1-2" and giving orientation "to" and gci "1-2".
        /// </summary>
        private Dictionary<string, string> ParseCallInfo(string callInfoString)
        {
            Dictionary<string, string> callInfo = new Dictionary<string, string>();
            // Without the exact prefix followed by ";" the result is an empty dictionary.
            if (!callInfoString.Contains("<urn:x-cisco-remotecc:callinfo>;"))
            {
                return callInfo;
            }

            callInfoString = callInfoString.Replace("<urn:x-cisco-remotecc:callinfo>;", string.Empty);
            callInfoString = callInfoString.Replace(" ", string.Empty);
            // At least one ";" must remain after stripping, so a single parameter gives an empty
            // dictionary. Pieces with no "=" or with more than one are dropped, and the first
            // value of a repeated key wins.
            if (callInfoString.Contains(";"))
            {
                var infoArray = callInfoString.Split(';');
                foreach (var info in infoArray)
                {
                    if (info.Contains("="))
                    {
                        var paramValue = info.Split('=');
                        if (paramValue.Length == 2)
                        {
                            var key = paramValue[0];
                            var value = paramValue[1];
                            if (!callInfo.ContainsKey(key))
                            {
                                callInfo.Add(key, value);
                            }
                        }
                    }
                }
            }

            return callInfo;
        }

        private void AddLocalInfo(SipCallNotifyInfo sipCallNotifySipInfo, XElement dialog)
        {
            // Local display text comes from the local identity's display attribute. The local
            // number is always the toExtension given to CreateCallNotifyObject and is not read
            // from the XML.
            string localIdentityText = string.Empty;
            var local = GetElementValue(dialog, "local");
            if (local != null)
            {
                var identity = GetElementValue(local, "identity");
                if (identity != null)
                {
                    localIdentityText = GetCallInfoFromDialog(identity, "display");
                }
            }

            sipCallNotifySipInfo.LocalIdentity.DisplayText = localIdentityText;
            sipCallNotifySipInfo.LocalIdentity.Number = sipCallNotifySipInfo.ToExtension;
        }

        public string GetHeldCallId(string requestMessage)
        {
            var callId = string.Empty;

            var startIndex = requestMessage.IndexOf("<" + HoldRetrieveString + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + HoldRetrieveString + ">", StringComparison.Ordinal) +
                           HoldRetrieveString.Length + 3;
            // Any exception from cutting or parsing is swallowed and an empty string is returned,
            // while a parsed fragment without a callid element gives null.
            try
            {
                var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
                var holdRetrieveElement = XElement.Parse(xmlStr);
                return GetElementValue(holdRetrieveElement, "callid")?.Value;
            }
            catch
            {
            }

            return callId;
        }

        public bool GetPrivacy(string requestMessage)
        {
            // BulkUpdateString has the same ten characters as PrivacyString, so adding 3 still
            // spans "</privacyreq>".
            var startIndex = requestMessage.IndexOf("<" + PrivacyString + ">", StringComparison.Ordinal);
            var endIndex = requestMessage.IndexOf("</" + PrivacyString + ">", StringComparison.Ordinal) +
                           BulkUpdateString.Length + 3;
            var xmlStr = requestMessage.Substring(startIndex, endIndex - startIndex);
            var privacyElement = XElement.Parse(xmlStr);

            // True only for status text exactly "true", case-sensitive; a missing status element
            // throws NullReferenceException.
            return string.Equals(GetElementValue(privacyElement, "status").Value, "true");
        }

        private SipCallNotifyInfo CreateCallNotifyObject(XElement dialogInfo, string toExtension)
        {
            // Attributes id, call-id, remote-tag, local-tag and direction come from the dialog
            // element itself, each an empty string when absent. Child values are the first match
            // in its subtree and also default to an empty string. ReplacesInfo starts with null
            // fields so that AddReplacesInfo can fill it later.
            string dialogId = GetCallInfoFromDialog(dialogInfo, "id");
            string dialogCallId = GetCallInfoFromDialog(dialogInfo, "call-id");
            string remoteTag = GetCallInfoFromDialog(dialogInfo, "remote-tag");
            string localTag = GetCallInfoFromDialog(dialogInfo, "local-tag");
            string direction = GetCallInfoFromDialog(dialogInfo, "direction");

            string state = GetElementValue(dialogInfo, "state")?.Value ?? string.Empty;
            string instanceId = GetElementValue(dialogInfo, "instance")?.Value ?? string.Empty;
            string orientation = GetElementValue(dialogInfo, "orientation")?.Value ?? string.Empty;
            string locked = GetElementValue(dialogInfo, "lock")?.Value ?? string.Empty;
            string duration = GetElementValue(dialogInfo, "duration")?.Value ?? string.Empty;
            string conferenceDisplay = GetElementValue(dialogInfo, "ConferenceDisplay")?.Value ?? string.Empty;
            string globalCallId = GetElementValue(dialogInfo, "gci")?.Value ?? string.Empty;
            return new SipCallNotifyInfo
            {
                Id = dialogId,
                CallId = dialogCallId,
                ToExtension = toExtension,
                RemoteTag = remoteTag,
                LocalTag = localTag,
                Direction = direction,
                State = state,
                CallInstanceId = instanceId,
                Orientation = orientation,
                Lock = locked,
                Duration = duration,
                ConferenceDisplay = conferenceDisplay,
                ReplacesInfo = new CallReplacesInfo() {CallId = null, LocalTag = null, RemoteTag = null},
                GlobalCallId = globalCallId
            };
        }
    }
}
