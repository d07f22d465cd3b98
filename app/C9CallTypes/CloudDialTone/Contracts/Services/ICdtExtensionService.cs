/*
 * Loads and saves extensions and their divert statuses. The last loaded data is kept in
 * Extensions, either through InitData or after loading.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Services
{
    using System.Threading.Tasks;

    using DrariRia.Dto;

    using DrameNix.Common.Models;

    public interface ICdtExtensionService
    {
        Task<StatusResponse<CdtUserExtensions>> LoadExtensions();
        
        /// <summary>
        /// Takes a divert status set and returns one of the same type, so a caller passes its
        /// current statuses and gets the loaded ones back.
        /// </summary>
        Task<CdtUserExtensionDivertStatuses> LoadDivertStatuses(CdtUserExtensionDivertStatuses statuses);
        
        Task<bool> SaveAsync(CdtUserExtension extension);
        
        Task<bool> SaveDivertStatusesAsync(CdtUserExtensionDivertStatuses statuses);

        /// <summary>
        /// Uses the same naming pattern as the activity record service's OnLogOff, but returns
        /// nothing to await.
        /// </summary>
        void OnLogoff();

        CdtUserExtensions Extensions { get; }

        void InitData(CdtUserExtensions data);
    }
}
