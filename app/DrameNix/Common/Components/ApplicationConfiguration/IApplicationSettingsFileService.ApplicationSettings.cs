/*
 * Reads application settings as either a value or an error string, and writes them synchronously
 * or asynchronously.
 */
using System.Threading.Tasks;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IApplicationSettingsFileService
    {
        StringOr<ApplicationSettings> Get();
        bool Set(ApplicationSettings applicationSettings);
        Task<bool> SetAsync(ApplicationSettings applicationSettings);
    }
}
