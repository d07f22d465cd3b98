/*
 * Keeps the ExtensionInfo list. It can be filled by an async load that returns a StatusResponse,
 * or directly with InitData, and updates are sent asynchronously.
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
