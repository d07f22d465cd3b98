using System.ComponentModel;
using System.Threading.Tasks;

namespace DrameNix.Common.Pbx
{
    /// <summary>
    /// Change notification lets the UI bind to loading, tooltip, and registration state.
    /// </summary>
    public interface IPbxStartManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Execute all TryStep method in the Task one by one
        /// </summary>
        Task StartPbxAsync();

        bool IsLoading { get; set; }
        string RegistrationTooltip { get; set; }
        PbxStepResultLevel PbxStepResultLevel { get; set; }

        /// <summary>
        /// tearDown selects a fuller shutdown than an ordinary stop.
        /// </summary>
        void StopPbx(bool tearDown);
        PbxRegisterState RegisterState { get; set; }
        void OnApplicationShutDown();
    }
}
