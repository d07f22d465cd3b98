/*
 * Describes call records for upload as JSON written with Newtonsoft.Json. A call record holds
 * device, user, recording file and a list of activity records, each with its far-end users. Times
 * and durations are stored as milliseconds and turned into text only on writing, by two write-only
 * converters; properties marked JsonIgnore stay out of the output.
 */
namespace DrameNix.Common.Models
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class CallRecordBase
    {
        public virtual CallRecordType CallRecordType => CallRecordType.Undefined;

        public long DeviceType { get; set; }

        [JsonConverter(typeof(UnixToUtcStringConverter))]
        public long TimeStampForCallStart { get; set; }

        public UserInformation UserInfo { get; set; }

        public RecordingFile RecordingFile { get; set; }

        /// <summary>
        /// Serialized under the JSON name CallRecords, not ActivityRecords.
        /// </summary>
        [JsonProperty("CallRecords")]
        public IEnumerable<ActivityRecordBase> ActivityRecords { get; set; }
    }

    public class ActivityRecordBase
    {
        public string UcId { get; set; }

        /// <summary>
        /// Ts is kept out of the JSON output.
        /// </summary>
        [JsonIgnore]
        public string Ts { get; set; }

        /// <summary>
        /// Written as hh:mm:ss from milliseconds, e.g. 3,725,000 gives "01:02:05".
        /// </summary>
        [JsonConverter(typeof(DurationStringConverter))]
        public long Duration { get; set; }

        [JsonConverter(typeof(UnixToUtcStringConverter))]
        public long StartTime { get; set; }

        [JsonConverter(typeof(UnixToUtcStringConverter))]
        public long StopTime { get; set; }

        public IEnumerable<FarEndUserBase> FarEndUsers { get; set; }

        //ShouldSerializeUcId must be overridden in any derived class that represents a callwell
        //event where the ucid serialization is required
        public virtual bool ShouldSerializeUcId()
            => false;
    }

    public class RecordingFile
    {
        public string FileName { get; set; }

        public string Md5Checksum { get; set; }

        /// <summary>
        /// Kept out of the JSON; only FileName and Md5Checksum are written.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }
    }

    public class DurationStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
            => objectType == typeof(long);

        /// <summary>
        /// Deserializing throws NotSupportedException, so this converter serves writing only.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, 
            object existingValue, JsonSerializer serializer)
            => throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var duration = (value as IConvertible).ToDouble(null);
            writer.WriteValue(TimeSpan.FromMilliseconds(duration).ToString(@"hh\:mm\:ss"));
        }
    }

    public class UnixToUtcStringConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
            => objectType == typeof(long);

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
            => throw new NotSupportedException();

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Counts the value as milliseconds after the Unix epoch and writes it with a T between
            // date and time and a literal Z. For example, 90,000 gives a time one minute thirty
            // seconds past the epoch. ReadJson throws, so such values cannot be read back.
            var dt = new DateTime(1970, 1, 1, 0, 0, 0)
                .AddMilliseconds((value as IConvertible).ToDouble(null));
            writer.WriteValue(dt.ToString("yyyy-MM-ddTHH:mm:ssZ"));
        }
    }
}
