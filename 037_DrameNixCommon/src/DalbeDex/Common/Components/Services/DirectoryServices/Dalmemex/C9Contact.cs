/*
 * Data shapes for unpacking directory server responses. One is a contact record with three phone
 * fields and the preferred phone as an integer. The other is a generic envelope carrying status,
 * status message and total row count. Its Data holds a Result and a Msg, both typed as T, so one
 * type parameter must fit both payloads.
 */
namespace DalbeDex.Common.Components.Services.DirectoryServices.Dalmemex
{
    public class C9Contact
    {
        public long Id { get; set; }
        public long FirmId { get; set; } 
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string MobilePhone { get; set; }
        public string OfficePhone { get; set; }
        public string HomePhone { get; set; }
        public string DefaultOutboundExtension { get; set; }
        public int PreferredPhone { get; set; }
        public string ButtonLabel { get; set; }
    }

    /// <summary>
    /// Generic Server to unpack c9 server responses
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ServerResponse<T>
    {
        /// <summary>
        /// Creates Data up front, so a new envelope has non-null Data until it is set otherwise.
        /// </summary>
        public ServerResponse()
        {
            Data = new ServerResponseData<T>();
        }
        public string Status { get; set; }
        public string StatusMsg { get; set; }
        public ServerResponseData<T> Data { get; set; }
        public int TotalRows { get; set; }
    }

    /// <summary>
    /// Generic Server Data to unpack c9 server responses
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ServerResponseData<T>
    {
        public T Result { get; set; }
        public T Msg { get; set; }
    }
}
