/*
 * Builds call and registration records from SIP data supplied by an ICAbtoPhoneClass instance,
 * addressed either by line id or by connection id. The public methods fetch header values such as
 * Call-ID, To, From and Reason. They then pass them through protected string parsers that slice
 * out numbers, domains, display names and tags by locating delimiters like '<', '@', ':' and '>'.
 * The three SipCallInfo builders return null when the Call-ID is empty or whitespace, so callers
 * must handle a missing result.
 */
using System;
using System.Linq;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Components.Services.SipServices.Standard
{
    public class SipMessageExtractor
    {
        /// <summary>
        /// The only source of SIP data for this class; it is set once in the constructor and
        /// readable by subclasses.
        /// </summary>
        protected readonly ICAbtoPhoneClass AbtoPhoneClass;
        /// <summary>
        /// GetRemotePartyIcon compares this against a header starting at character offset 2 to
        /// choose the conference icon.
        /// </summary>
        private const string ConferenceText = "€4";

        public SipMessageExtractor(ICAbtoPhoneClass abtoPhoneClass)
        {
            AbtoPhoneClass = abtoPhoneClass;
        }

        /// <summary>
        /// Returns the raw Call-ID value for the line, with no check for an empty result.
        /// </summary>
        public string GetCallIdByLine(int lineid)
        {
            return AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);
        }

        public virtual SipCallInfo GetCallMessageByLineAndConnection(int lineid, int connectionid)
        {
            // Read first because an empty Call-ID means there is no call left to describe.
            var callid = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);

            if (string.IsNullOrWhiteSpace(callid))
            {
                //if call hungup then it is possible there is no longer a callid to use.
                return null;
            }

            var reason = AbtoPhoneClass.GetSIPHeaderValueLine("Reason", lineid);

            // The From header supplies the remote tag and the To header the local tag. When a
            // header holds no '=', the whole header text is kept as the tag.
            var rtag = AbtoPhoneClass.GetSIPHeaderValueLine("From", lineid);

            if (!string.IsNullOrWhiteSpace(rtag) && rtag.Contains("="))
            {
                // Takes the value of the tag parameter, up to the next ';'.
                rtag = GetTagFromHeader(rtag);
            }

            var ltag = AbtoPhoneClass.GetSIPHeaderValueLine("To", lineid);

            if (!string.IsNullOrWhiteSpace(ltag) && ltag.Contains("="))
            {
                ltag = GetTagFromHeader(ltag);
            }

            var toexten = GetToExtension(lineid);

            var fromnumber = GetFromExtension(lineid);

            var cliname = GetFromName(lineid);

            // CallId and GlobalCallId both receive the same Call-ID value.
            var sipCallInfo = new SipCallInfo
            {
                ToExtension = toexten,
                FromNumber = fromnumber,
                Cli = cliname,
                Line = lineid,
                CallId = callid,
                GlobalCallId = callid,
                LocalTag = ltag,
                RemoteTag = rtag,
                ConnectionId = connectionid,
                Reason = reason,
            };

            return sipCallInfo;
        }

        /// <summary>
        /// Applies the same Call-ID check as GetCallMessageByLineAndConnection but fills only the
        /// id and the two numbers.
        /// </summary>
        public virtual SipCallInfo GetCallEstablishedInfoByLine(int lineid)
        {
            var callid = AbtoPhoneClass.GetSIPHeaderValueLine("Call-ID", lineid);

            var toext = GetToExtension(lineid);

            var fromext = GetFromExtension(lineid);

            if (string.IsNullOrWhiteSpace(callid))
            {
                return null;
            }

            var sipCallInfo = new SipCallInfo
            {
                CallId = callid,
                GlobalCallId = callid,
                ToExtension = toext,
                FromNumber = fromext,
            };

            return sipCallInfo;
        }

        /// <summary>
        /// The Call-ID and the To and From numbers are all read by connection.
        /// </summary>
        public virtual SipCallInfo GetCallEstablishedInfoByConn(int connid)
        {
            var callid = AbtoPhoneClass.GetSIPHeaderValueConn("Call-ID", connid);

            // Unlike the line variants, To and From are read by connection and parsed directly
            // here rather than through the private helpers.
            var toext = GetNumberFromUriHeader(AbtoPhoneClass.GetSIPHeaderValueConn("To", connid));

            var fromext = GetNumberFromUriHeader(AbtoPhoneClass.GetSIPHeaderValueConn("From", connid));

            if (string.IsNullOrWhiteSpace(callid))
            {
                return null;
            }

            var sipCallInfo = new SipCallInfo
            {
                CallId = callid,
                GlobalCallId = callid,
                ToExtension = toext,
                FromNumber = fromext,
            };

            return sipCallInfo;
        }

        public RegistrationInfo GetRegistrationInfo()
        {
            var rawSipMessage = AbtoPhoneClass.GetSIPMessageLine(0);

            var warningInfo = AbtoPhoneClass.GetSIPHeaderValueLine("Warning", 0);

            var toHeaderString = GetHeaderFromSipMessage(rawSipMessage, "To");

            var ext = GetNumberFromUriHeader(toHeaderString);

            var domain = GetDomainFromUriHeader(toHeaderString);

            var info = new RegistrationInfo
            {
                Extension = ext,
                Domain = domain,
                WarningInfo = warningInfo,
                RawSipMessage = rawSipMessage
            };

            return info;
        }

        private string GetToExtension(int line)
        {
            var sipHeaderInfo = AbtoPhoneClass.GetSIPHeaderValueLine("To", line);
            return GetNumberFromUriHeader(sipHeaderInfo); 
        }

        private string GetFromName(int line)
        {
            var sipHeaderInfo = AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetRemotePartyName(sipHeaderInfo);
        }

        private string GetFromExtension(int line)
        {
            var sipHeaderInfo = AbtoPhoneClass.GetSIPHeaderValueLine("From", line);
            return GetNumberFromUriHeader(sipHeaderInfo);
        }

        /// <summary>
        /// Example: for &lt;sip:1001@pbx&gt;;tag=ab12;x=1 it finds ";tag=", skips its 5 characters
        /// and stops at the next ';', returning ab12. Without ";tag=" it returns the text between
        /// the first and second '=', so callers check for '=' first.
        /// </summary>
        protected static string GetTagFromHeader(string header)
        {
            var indx = header.IndexOf(";tag=", StringComparison.OrdinalIgnoreCase);
            if (indx == -1)
            {
                return header.Split(new[] { '=' })[1];
            }
            var tag = header.Substring(indx + 5);
            var end = tag.IndexOf(';');
            return end == -1 ? tag.Trim() : tag.Substring(0, end).Trim();
        }

        protected string GetHeaderFromSipMessage(string sipMessage, string headerName)
        {
            // Splits on each character of Environment.NewLine, so CRLF text yields empty entries,
            // which simply fail the prefix test.
            var lines = sipMessage.Split(Environment.NewLine.ToCharArray());

            foreach (var line in lines)
            {
                var headerSearchName = headerName + ":";

                var headerSearchNameLength = headerSearchName.Length;

                // Matching is case-sensitive and the first matching line wins. The returned value
                // keeps any space after the colon, and no match gives an empty string.
                if (line.Trim().StartsWith(headerSearchName))
                {
                    return line.Substring(headerSearchNameLength, line.Length - headerSearchNameLength);
                }
            }

            return string.Empty;
        }

        protected string GetNumberFromUriHeader(string sipHeader)
        {
            var indxFrom = sipHeader.IndexOf("<", StringComparison.Ordinal);
            var indxTo = sipHeader.IndexOf("@", StringComparison.Ordinal);

            if (indxTo == -1 || indxFrom == -1 || indxTo <= indxFrom)
            {
                return string.Empty;
            }

            var resultStr = sipHeader.Substring(indxFrom + 1, indxTo - indxFrom - 1);

            if (!resultStr.Contains(":"))
            {
                return string.Empty;
            }

            var result = resultStr.Split(new[] { ':' })[1];

            return result;
        }

        protected string GetDomainFromUriHeader(string sipHeader)
        {
            var indxFrom = sipHeader.IndexOf("@", StringComparison.Ordinal);
            var indxTo = sipHeader.IndexOf(">", StringComparison.Ordinal);

            if (indxFrom == -1 || indxTo == -1 || indxTo <= indxFrom)
            {
                return string.Empty;
            }

            var result = sipHeader.Substring(indxFrom + 1, indxTo - indxFrom - 1);

            return result;
        }

        /// <summary>
        /// A null header leaves both indexes null and returns an empty string. For sip:1001@host
        /// the text between the first ':' and the first '@' is 1001.
        /// </summary>
        protected string GetNumberFromInviteHeader(string sipHeader)
        {
            var indxFrom = sipHeader?.IndexOf("@", StringComparison.Ordinal);

            var indxTo = sipHeader?.IndexOf(":", StringComparison.Ordinal);

            if (!indxFrom.HasValue || indxFrom == -1 || indxTo == -1 || indxTo == null || indxFrom <= indxTo)
            {
                return string.Empty;
            }

            var result = sipHeader.Substring(indxTo.Value + 1, indxFrom.Value - indxTo.Value - 1);

            return result;
        }

        /// <summary>
        /// Takes everything before the first '&lt;', removes double quotes and trims, so "Alice"
        /// &lt;sip:1001@pbx&gt; yields Alice. A header without '&lt;' yields an empty string.
        /// </summary>
        protected String GetRemotePartyName(string sipHeader)
        {
            var remotePartyName = string.Empty;

            if (sipHeader.Contains("<"))
            {
                remotePartyName = sipHeader.Split('<')[0];
                remotePartyName = remotePartyName.Replace("\"", "").Trim();
            }

            return remotePartyName;
        }

        protected string GetRemotePartyIcon(string sipHeader)
        {
            var remotePartyIcon = string.Empty;

            // Only a match starting exactly at index 2 counts; any other position, or no match,
            // leaves the icon empty.
            if (sipHeader.IndexOf(ConferenceText, StringComparison.Ordinal) == 2)
            {
                remotePartyIcon = "conference";
            }

            return remotePartyIcon;
        }
    }
}
