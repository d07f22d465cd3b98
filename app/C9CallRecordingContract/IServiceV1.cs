/*
 * WCF contract for the call recording service: it deletes a file or creates a directory, and each
 * operation returns a success flag.
 */
using System.ServiceModel;

namespace C9CallRecordingContract
{
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IServiceV1
    {
        [OperationContract]
        bool Delete(string fullFilePath);

        [OperationContract]
        bool CreateDirectory(string subFolder);
    }
}
