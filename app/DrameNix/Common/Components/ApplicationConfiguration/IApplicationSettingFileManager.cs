using System.Threading.Tasks;

using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IApplicationSettingFileManager
    {
        /// <summary>
        /// Returns the settings loaded from storage, starting from the current settings.
        /// </summary>
        IApplicationSettings Load(IApplicationSettings currentSetting);

        /// <summary>
        /// Must be called before loading if the VDI override mode is to be applied.
        /// </summary>
        void SetVdi(VdiMode mode, int useRpcProxy);

        /// <summary> This info is stored in local</summary>
        /// <param name="applicationSettings">Either VDI or App settings</param>
        bool Save(IApplicationSettings applicationSettings);

        /// <summary>
        /// Asynchronous form of Save.
        /// </summary>
        Task<bool> SaveAsync(IApplicationSettings applicationSettings);
    }
}
