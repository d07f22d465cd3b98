/*
 * Generic envelope for a server reply, with status text, a row count and a data part whose Result
 * and Msg share one type.
 */
namespace DalbeDex.Common.Components.Services.DirectoryServices.Dalmemex
{
    public class ServerResponse<T>
    {
        /// <summary>
        /// Data starts non-null, so Result and Msg are reachable without checking Data first.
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

    public class ServerResponseData<T>
    {
        public T Result { get; set; }
        public T Msg { get; set; }
    }
}
