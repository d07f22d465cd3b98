/*
 * Reads and writes a settings object that converts to and from a string dictionary.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IApplicationSettingsFileService<T> where T: IDictionarySettings
    {
        T Get();
        bool Set(T applicationSettings);
        Task<bool> SetAsync(T applicationSettings);
    }
}
