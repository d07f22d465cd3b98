/*
 * Plain data holders for call recording: a wrapper for a reference number, a notification
 * describing one upload attempt with the server's response, and a retry entry that can carry the
 * recording's bytes together with its call record as text.
 */
namespace DrameNix.Common.Models
{
    public class C9RefNumberModel
    {
        public string C9RefNum { get; set; }
    }

    public class CallRecordNotification
    {
        public int Id { get; set; }

        public int UploadTries { get; set; }

        public string HostName { get; set; }

        public string ResponseCode { get; set; }

        public string ResponseText { get; set; }

        public string RecordingServerUrl { get; set; }

        public string RecordingServerIp { get; set; }

        public string FileName { get; set; }

        public string Checksum { get; set; }

        public System.DateTime TimeStamp { get; set; }
    }

    public class CallRecordUploadRetry
    {
        public int Id { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// This counter is a long, unlike the int counter in CallRecordNotification, so moving a
        /// value between the two needs a cast.
        /// </summary>
        public long UploadTries { get; set; }

        public string CrType { get; set; }

        public string CallRecord { get; set; }

        public byte[] FileBytes { get; set; }
    }
}
