/*
 * Reads SIP header values from the injected phone object, either by line id or by connection id,
 * and turns them into SipCallInfo or RegistrationInfo objects. The string helpers in the protected
 * region cut numbers, domains, tags and display names out of header text, and the public and
 * virtual methods chain them together. The call-info methods return null when the Call-ID header
 * is blank. The only state is the phone object passed to the constructor.
 */
namespace C9CallTypes.Pbx.Services.SipServices.Standard
{
    using ExtensionServices.Models;
    using ICAbtoPhoneClass = DrameNix.Common.Pbx.ICAbtoPhoneClass;

    public class SipMessageExtractor
    {
        // ReSharper disable once InconsistentNaming
        protected readonly ICAbtoPhoneClass AbtoPhoneClass;

        public SipMessageExtractor(ICAbtoPhoneClass abtoPhoneClass)
        {
            AbtoPhoneClass = abtoPhoneClass;
        }

        public string GetCallIdByLine(int lineid)
        {
            return AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
        }

        public virtual SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid)
        {
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            // A blank Call-ID returns null before any other header is read.
            if (string.IsNullOrWhiteSpace(callId)) return null;

            var reason = AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);
            var rtag = AbtoPhoneClass.GetSIPHeaderValueLine("From", lineid);
            // Keeps the value of the tag parameter, up to the next ';'.
            if (!string.IsNullOrWhiteSpace(rtag) && rtag.Contains("="))
            {
                rtag = GetTagFromHeader(rtag);
            }


            // The To header supplies the local tag, as From supplies the remote one; a header
            // containing no '=' is kept whole as the tag.
            var ltag = AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);
            if (!string.IsNullOrWhiteSpace(ltag) && ltag.Contains("="))
            {
                ltag = GetTagFromHeader(ltag);
            }

            var toExt = GetToExtension(lineid);
            var fromNumber = GetFromExtension(lineid);
            var cli = GetFromName(lineid);

            // CallId and GlobalCallId both receive the same Call-ID value.
            return new SipCallInfo
            {
                ToExtension = toExt,
                FromNumber = fromNumber,
                Cli = cli,
                Line = lineid,
                CallId = callId,
                GlobalCallId = callId,
                LocalTag = ltag,
                RemoteTag = rtag,
                ConnectionId = connectionid,
                Reason = reason
            };
        }

        public virtual SipCallInfo GetCallEstablishedInfoByLine(int lineid)
        {
            var callId = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
            var toExt = GetToExtension(lineid);
            var fromNumber = GetFromExtension(lineid);

            if (string.IsNullOrWhiteSpace(callId)) return null;

            return new SipCallInfo
            {
                CallId = callId,
                GlobalCallId = callId,
                ToExtension = toExt,
                FromNumber = fromNumber,
            };
        }

        public virtual SipCallInfo GetCallEstablishedInfoByConn(int connid)
        {
            // Addresses headers by connection id instead of line, parsing the To and From values
            // inline with the same URI helper.
            var callId = AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);
            var toExt = GetNumberFromUriHeader(AbtoPhoneClass.GetSIPHeaderValueConn("To", connid));
            var fromNumber = GetNumberFromUriHeader(AbtoPhoneClass.GetSIPHeaderValueConn("From", connid));

            if (string.IsNullOrWhiteSpace(callId)) return null;

            return new SipCallInfo
            {
                CallId = callId,
                GlobalCallId = callId,
                ToExtension = toExt,
                FromNumber = fromNumber,
            };
        }

        public RegistrationInfo GetRegistrationInfo()
        {
            var sipMessage = AbtoPhoneClass.GetSIPMessageLine(0);
            var warningInfo = AbtoPhoneClass.GetSIPHeaderValueLine("Warning", 0);
            var toHeader = GetHeaderFromSipMessage(sipMessage, "To");
            var extension = GetNumberFromUriHeader(toHeader);
            var domain = GetDomainFromUriHeader(toHeader);

            return new RegistrationInfo
            {
                Extension = extension,
                Domain = domain,
                WarningInfo = warningInfo,
                RawSipMessage = sipMessage
            };
        }

        #region Private Methods

        private string GetToExtension(int line)
        {
            var toHeader = AbtoPhoneClass.GetSIPHeaderValueLine("To", line);
            return GetNumberFromUriHeader(toHeader);
        }

        private string GetFromName(int line)
        {
            var header = AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetRemotePartyName(header);
        }

        private string GetFromExtension(int line)
        {
            var header = AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetNumberFromUriHeader(header);
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// The value of the header's tag parameter, up to the next ';'. A header without ";tag="
        /// gives the text after its first '='.
        /// </summary>
        protected static string GetTagFromHeader(string header)
        {
            // The match is case-insensitive; for "<sip:201@pbx>;tag=ab12;x=1" the text after
            // ";tag=" is "ab12;x=1", which is trimmed to "ab12" at the next ';'.
            var index = header.IndexOf(";tag=", System.StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                // Without ";tag=", "<sip:201@pbx>;x=1" splits on '=' and yields "1".
                return header.Split('=')[1];
            }

            var tag = header.Substring(index + 5);
            var end = tag.IndexOf(';');
            return end == -1 ? tag.Trim() : tag.Substring(0, end).Trim();
        }

        protected string GetHeaderFromSipMessage(string sipMessage, string headerName)
        {
            // Splits on each character of Environment.NewLine separately, so a CRLF message
            // produces empty entries between lines; these never match.
            var splitSipMessage = sipMessage.Split(System.Environment.NewLine.ToCharArray());

            foreach (var currentLine in splitSipMessage)
            {
                var headerToMatch = $"{headerName}:";

                var lengthOfHeaderToMatch = headerToMatch.Length;


                if (currentLine.Trim().StartsWith(headerToMatch))
                {
                    var contentOfHeader = currentLine.Substring(lengthOfHeaderToMatch, currentLine.Length - lengthOfHeaderToMatch);

                    return contentOfHeader;
                }
            }

            return string.Empty;
        }


        protected string GetNumberFromUriHeader(string sipHeader)
        {
            var index = sipHeader.IndexOf("<", System.StringComparison.Ordinal);
            var atIndex = sipHeader.IndexOf("@", System.StringComparison.Ordinal);

            // Requires a '<' followed later by an '@'; otherwise the result is empty.
            if (atIndex == -1 || index == -1 || atIndex <= index)
                return string.Empty;

            var noPortNumber = sipHeader.Substring(index + 1, atIndex - index - 1);

            // The part after the first ':' is the number, "201" in that example; a user part with
            // no ':' gives empty.
            return !noPortNumber.Contains(":") ? string.Empty : noPortNumber.Split(':')[1];
        }

        protected string GetDomainFromUriHeader(string sipHeader)
        {
            var atIndex = sipHeader.IndexOf("@", System.StringComparison.Ordinal);

            var index = sipHeader.IndexOf(">", System.StringComparison.Ordinal);
            return atIndex != -1 && index != -1 && index > atIndex
                ? sipHeader.Substring(atIndex + 1, index - atIndex - 1) : string.Empty;
        }

        protected string GetNumberFromInviteHeader(string sipHeader)
        {
            var atIndex = sipHeader?.IndexOf("@", System.StringComparison.Ordinal);
            var index = sipHeader?.IndexOf(":", System.StringComparison.Ordinal);

            return atIndex != -1 && index != -1 && index < atIndex
                ? sipHeader.Substring((int)index + 1, (int)atIndex - (int)index - 1) : string.Empty;
        }

        protected string GetRemotePartyName(string sipHeader)
        {
            var name = string.Empty;
            // Only a header with '<' has a name: "\"Bob\" <sip:201@pbx>" keeps "\"Bob\" ", then
            // quotes and spaces are removed, leaving "Bob".
            if (sipHeader.Contains("<"))
            {
                name = sipHeader.Split('<')[0];
                name = name.Replace("\"", "").Trim();
            }
            return name;
        }

        protected string GetRemotePartyIcon(string sipHeader)
        {
            var icon = string.Empty;
            // The icon is set only when ConferenceText starts exactly at index 2 of the header;
            // absence or any other position leaves it empty.
            if (sipHeader.IndexOf(ConferenceText, System.StringComparison.Ordinal) == 2)
            {
                icon = "conference";
            }
            return icon;
        }

        private const string ConferenceText = "€4";


        #endregion
    }
}
