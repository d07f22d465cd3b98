/*
 * Client for the call recording service over a local named pipe that forwards file deletion and
 * directory creation requests and turns any exception into a false result. Both methods go through
 * the ClientBase Channel, so callers such as ProxyWrapper judge the proxy's health from its State.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using NLog;

namespace C9CallRecordingContract
{
    public class ProxyV1 : ClientBase<IServiceV1>
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// The endpoint is built in code: the contract comes from IServiceV1, the binding is a
        /// named pipe with transport security, and the address is fixed to localhost.
        /// </summary>
        public ProxyV1() : base(new ServiceEndpoint(ContractDescription.GetContract(typeof(IServiceV1)),
            new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport), new EndpointAddress("net.pipe://localhost/C9CallRecordingService/service")))
        {
        }

        /// <summary>
        /// Proxy call to the SVC that deletes the specified file
        /// </summary>
        public bool Delete(string fullFilePath)
        {
            var result = false;
            try
            {
                result = Channel.Delete(fullFilePath);
            }
            catch (Exception ex)
            {
                // Only the file name is logged, not the full path. The method returns false both
                // when the service refuses and when the call throws.
                Logger.Error(ex, "Exception calling delete through proxy, fileName=" + Path.GetFileName(fullFilePath) + ", message=\"" + ex.Message + "\"");
            }

            return result;
        }
        
        /// <summary>
        /// Proxy call to the SVC that creates a directory in the Inin recording path
        /// </summary>
        public bool CreateDirectory(string subFolder)
        {
            var result = false;
            try
            {
                result = Channel.CreateDirectory(subFolder);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception calling to create directory through proxy, path=" + subFolder + ", message=\"" + ex.Message + "\"");
            }

            return result;            
        }
    }
}
