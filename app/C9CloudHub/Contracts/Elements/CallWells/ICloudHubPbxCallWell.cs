/*
 * Declares a PBX-backed call well that exposes its PBX manager and target call model. It also
 * matches call models, checks volume updates against a connection, and invokes a merge.
 */
using C9CloudHub.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubPbxCallWell:
        ICloudHubCallWell
    {
        IPbxManagerBase GetPbxManager();
        ICallModel GetTargetCallModel();
        bool IsMatched(ICallModel callModel);
        bool CanUpdatePbxCallWellVolume(IConnectionUnderlying connectionUnderlying);
        void InvokeMerge(ICloudHubService cloudHubService);
    }
}
