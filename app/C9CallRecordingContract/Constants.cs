/*
 * Names and named-pipe addresses for the call recording service; ProxyEndpoint is ServiceEndpoint
 * with the Service segment appended.
 */
namespace C9CallRecordingContract
{
    public static class Constants
    {
        public const string ServiceName = "C9CallRecordingService";
        public const string Service = "service";
        public const string ProxyEndpoint = @"net.pipe://localhost/C9CallRecordingService/service";
        public const string ServiceEndpoint = @"net.pipe://localhost/C9CallRecordingService";
    }
}
