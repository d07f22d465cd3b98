/*
 * Keeps a settable list of ExtensionInfo; LoadExtensionsAsync returns an ExtensionInfoList inside
 * a StatusResponse, and InitData takes that same list type.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.Extension
{
    public interface IExtensionInfoCacheService
    {
        List<ExtensionInfo> Extensions { get; set; }

        Task<StatusResponse<ExtensionInfoList>> LoadExtensionsAsync(CancellationTokenSource tokenSource);
        Task<bool> UpdateExtensionAsync(List<ExtensionInfo> extension);
        void InitData(ExtensionInfoList data);
    }
}
