/*
 * Holds a download's message and byte counts and derives completion and percentage from them.
 */
namespace DrameNix.Common.Components.FileDownload
{
    public sealed class DownloadProgress
    {
        public string Message { get; set; }

        public long BytesReceived { get; set; }

        public long TotalBytesToReceive { get; set; }

        public bool IsComplete => BytesReceived == TotalBytesToReceive;

        /// <summary>
        /// 512 of 2048 bytes gives 25; a total of zero or less gives 0.
        /// </summary>
        public double ProgressPercentage => TotalBytesToReceive > 0 ? BytesReceived * 100d / TotalBytesToReceive : 0;
    }
}
