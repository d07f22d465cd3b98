/*
 * Adds PBX access to a cloud hub call well: its manager, its target call model, and a test for
 * matching a call model.
 */
using DrameNix.Common.DialPadState.CloudHub;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public interface ICloudHubPbxCallWell : ICloudHubCallWell
    {
        IPbxManager GetPbxManager();
        ICallModel GetTargetCallModel();
        bool IsMatched(ICallModel callModel);
    }
}
