/*
 * Extends ApplicationSettings with a Duplicate that starts from a shallow member-wise clone.
 */
using Newtonsoft.Json;

using C9Automation.BackEndApis.Domain.User;
using C9Automation.Tools;
using C9Automation.BackEnd;

namespace C9Automation.BackEndApis.ManagementApi.Domain.User
{
    public class ApplicationSettingsV12: ApplicationSettings, IDuplicatable<ApplicationSettingsV12>
    {
        new public ApplicationSettingsV12 Duplicate()
        {
            // The clone picks up every field, including ones added to the base later, but shares
            // reference members until they are replaced below.
            var copy = (ApplicationSettingsV12)MemberwiseClone();
            copy.RecordingSettings = RecordingSettings?.Duplicate();
            copy.BroadCastIds = BroadCastIds?.Duplicate();
            copy.CustomFields = CustomFields?.Duplicate();
            return copy;
        }
    }

}
