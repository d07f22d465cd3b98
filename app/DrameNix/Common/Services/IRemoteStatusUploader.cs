/*
 * Generic contract for building and sending status updates. T is contravariant, so an uploader for
 * a base state type can be used where a derived state type is expected.
 */
using DrariRia.Dto;
using MineTra.Contracts.Gateway.Models;

namespace DrameNix.Common.Services
{
    public interface IRemoteStatusUploader<in T, TK>
    {
        /// <summary>
        /// isDelete defaults to false.
        /// </summary>
        void SendStatusUpdate(IRemoteControlService remoteControlService, TK button, T previousState, T currentState, SocketObject socketObject, bool isDelete = false);
        CallStatus GenerateStatusUpdate(string c9ref);
    }
}
