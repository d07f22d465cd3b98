/*
 * Resumes a held PBX call from the CloudHub key. On a press, if the current call well is a PBX
 * one, it queues work on the dispatcher. That work asks the well's PBX manager whether the target
 * call can be resumed and resumes it, marking the request as hardware-initiated.
 */
using System;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.Pbx;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Navigators
{
    public class CloudHubResumeNavigator : ICloudHubPageNavigator
    {
        private static readonly ILogService _logService;

        public string Label { get; } = "RESUME";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubResumeNavigator()
        {
            _logService = LogService.Instance;

            Instance = new CloudHubResumeNavigator();
        }

        private CloudHubResumeNavigator()
        {
        }

        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            if (!pressed)
            {
                return;
            }

            ICloudHubCallWell cloudHubCallWell = cloudHubService.Storage.GetCurrentCallWell();
            if (cloudHubCallWell is ICloudHubPbxCallWell cloudHubPbxCallWell)
            {
                // BeginInvoke queues the work and returns at once, so the KPI entry below is
                // written before the resume runs. The manager and the target call are read inside
                // the action, when it runs, not at the moment of the press.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IPbxManager pbxManager = cloudHubPbxCallWell.GetPbxManager();
                    var callModel = cloudHubPbxCallWell.GetTargetCallModel();
                
                    // The resume runs only if the manager allows it for the target call; otherwise
                    // the queued action ends without effect.
                    if (pbxManager.CanResume(callModel))
                    {
                        pbxManager.ResumePbx(callModel, InvokeSource.Hardware);
                    }
                }));
            }
            
            // Logged on every press, whether or not the call well is a PBX one.
            _logService.Kpi("Resume key pressed on pbx call on CloudHub");
        }
    }
}
