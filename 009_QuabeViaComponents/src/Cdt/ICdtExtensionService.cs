/*
 * Declares asynchronous loading and saving of a user's Cdt extensions and divert statuses, with a
 * synchronous Extensions snapshot that InitData fills.
 */
using DrariRia.Dto;
using DrameNix.Common.Models;
using System.Threading.Tasks;

namespace QuabeVia.Components.Cdt
{
    public interface ICdtExtensionService
    {
        Task<StatusResponse<CdtUserExtensions>> LoadExtensions();

        /// <summary>
        /// Takes a statuses object and returns a Task of the same type.
        /// </summary>
        Task<CdtUserExtensionDivertStatuses> LoadDivertStatuses(CdtUserExtensionDivertStatuses statuses);
        
        Task<bool> SaveAsync(CdtUserExtension extension);
       
        Task<bool> SaveDivertStatusesAsync(CdtUserExtensionDivertStatuses statuses);

        void OnLogoff();

        CdtUserExtensions Extensions { get; }
        void InitData(CdtUserExtensions data);
    }
}
