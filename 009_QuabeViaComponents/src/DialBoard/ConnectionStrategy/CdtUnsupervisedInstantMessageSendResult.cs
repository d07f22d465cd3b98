/*
 * Holds the outcome of an unsupervised conference send. Succeed and FailureReason tell whether the
 * legs were joined. ToSplit lists appearance models to split, and ToConnect feeds the log output.
 */
using System.Collections.Generic;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class CdtUnsupervisedInstantMessageSendResult :
        ConnectionResultBase,
        IConnectionResult<CloudDialToneConnection>
    {
        public CdtUnsupervisedInstantMessageSendResult()
        {
            // ToSplit starts as an empty list, so readers need no null check when nothing is to be
            // split. The strategy replaces it only on the socket-failure path.
            ToSplit = new List<ICdtExtensionAppearanceModel>();
        }
        public bool Succeed { get; set; }
        public string FailureReason { get; set; }

        public override ReleaseReason ReleaseReason { get; set; }
        public CloudDialToneConnection ToConnect { get; set; }
        public IList<ICdtExtensionAppearanceModel> ToSplit { get; set; }

        public override string GenerateLog(string identifier) => base.GenerateLog(identifier) ?? "";

        protected override string LogToConnect(string identifier)
        {
            if (this.ToConnect != null)
            {
                return "ToConnect: \n - " + this.ToConnect.GenerateLog(identifier);
            }

            return "ToConnect: Empty";
        }
    }
}
