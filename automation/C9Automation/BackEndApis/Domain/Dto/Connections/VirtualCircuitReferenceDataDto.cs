/*
 * Defines the data describing a virtual circuit between two groups, and a string extension that
 * maps a reference number's prefix to a VirtualCircuitType. The DTO carries the type explicitly in
 * vcType, while the extension lets a caller derive it from c9RefNum alone.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Dto.Connections
{
    public class VirtualCircuitReferenceDataDto
    {
        [JsonProperty("fromGroupId")]
        public long? FromGroupId { get; set; }

        [JsonProperty("toGroupId")]
        public long? ToGroupId { get; set; }

        /// <summary>
        /// Not nullable, so it is always serialized; if never set, it holds the enum's default
        /// value.
        /// </summary>
        [JsonProperty("vcType")]
        public VirtualCircuitType VcType { get; set; }

        [JsonProperty("fromButtonLabel")]
        public string FromButtonLabel { get; set; }

        [JsonProperty("toButtonLabel")]
        public string ToButtonLabel { get; set; }

        [JsonProperty("c9RefNum")]
        public string C9RefNum { get; set; }

        [JsonProperty("sfu")]
        public bool? Sfu { get; set; }

        /// <summary>
        /// An open dictionary, so any region key is written as given. Its values are plain ints, so
        /// a null value in the JSON fails to read.
        /// </summary>
        [JsonProperty("maxSfuUsersPerRegion")]
        public Dictionary<string, int> MaxSfuUsersPerRegion { get; set; }

        [JsonProperty("sip")]
        public bool? Sip { get; set; }

        [JsonProperty("legacyId")]
        public string LegacyId { get; set; }

        [JsonProperty("circuitId")]
        public string CircuitId { get; set; }

        [JsonProperty("userId")]
        public int? UserId { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("categoryId")]
        public int? CategoryId { get; set; }

        [JsonProperty("shared")]
        public bool? Shared { get; set; }

        [JsonProperty("ucn")]
        public string Ucn { get; set; }

        [JsonProperty("listenOnly")]
        public bool? ListenOnly { get; set; }

        [JsonProperty("globalMuteExcluded")]
        public bool? GlobalMuteExcluded { get; set; }

        [JsonProperty("regionId")]
        public long? RegionId { get; set; }

        [JsonProperty("recordingOptionId")]
        public int? RecordingOptionId { get; set; }
    }

    public static class VirtualCircuitTypeExtensions
    {
        /// <summary>
        /// Tests the prefixes in a fixed order and returns on the first match; for example, "sVC42"
        /// fails the sDt test and yields RingDown. StartsWith(string) compares with the current
        /// culture and is case-sensitive, so "SVC42" falls through to the exception. A null
        /// receiver throws NullReferenceException at the first StartsWith call. None of the current
        /// prefixes begins with another. If a new prefix starts with an existing one, the longer
        /// prefix must be tested first.
        /// </summary>
        public static VirtualCircuitType C9RefNumVirtualCircuitType(this string c9RefNum)
        {
            if (c9RefNum.StartsWith("sDt"))
            {
                return VirtualCircuitType.DialTone;
            }
            if (c9RefNum.StartsWith("sVC"))
            {
                return VirtualCircuitType.RingDown;
            }
            if (c9RefNum.StartsWith("sPK"))
            {
                return VirtualCircuitType.ShoutDown;
            }
            if (c9RefNum.StartsWith("iCM"))
            {
                return VirtualCircuitType.Intercom;
            }
            if (c9RefNum.StartsWith("hoot"))
            {
                return VirtualCircuitType.LargeHoot;
            }
            if (c9RefNum.StartsWith("cDt"))
            {
                return VirtualCircuitType.CloudDialTone;
            }
            if (c9RefNum.StartsWith("tv"))
            {
                return VirtualCircuitType.TvAudio;
            }
            // Any input that matches no prefix ends here with a plain Exception that names the
            // value.
            throw new Exception("Invalid C9RefNum: " + c9RefNum);
        }
    }
}
