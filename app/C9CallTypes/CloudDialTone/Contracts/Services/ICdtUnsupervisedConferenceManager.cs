/*
 * Declares a registry of appearance models grouped by conference id, with add, remove, lookup and
 * a bulk update from the live connections.
 */
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts.Connection;

namespace C9CallTypes.CloudDialTone.Contracts.Services
{
    public interface ICdtUnsupervisedConferenceManager
    {
        void AddOrCreate(string conferenceId, ICdtExtensionAppearanceModel la);
        void RemoveOrDelete(string conferenceId, ICdtExtensionAppearanceModel la);

        void UpdateConnected(IList<ICloudDialToneConnection> cloudDialToneConnections);

        /// <summary>
        /// createWhenNotFound lets a lookup also create the entry. getOriginal is a second flag
        /// passed alongside it.
        /// </summary>
        IList<ICdtExtensionAppearanceModel> Get(string conferenceId, bool createWhenNotFound, bool getOriginal);
    }
}
