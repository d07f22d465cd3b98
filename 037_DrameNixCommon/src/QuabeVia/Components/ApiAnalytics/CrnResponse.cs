using System.Collections.Generic;

namespace QuabeVia.Components.ApiAnalytics
{
    /// <summary>
    /// { 
    /// "status":"200","data": {"md5sum": "822319e2eece5afa17003c574bb5b7c7. This is the Recording file's checksum"}, 
    /// "message":"call call record notification."
    /// }
    /// </summary>
    public class Data
    {
        public string md5sum { get; set; }
    }

    public class CrnResponse
    {
        /// <summary>
        /// The payload is read as a plain string map. The Data class above is not used by this
        /// type.
        /// </summary>
        public Dictionary<string, string> data { get; set; }
    }
}
