/*
 * Plain settable holder for one SIP call instance: its id, local and remote tags, and privacy,
 * hold and self flags.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using System.Net.NetworkInformation;
using C9CallTypes.Pbx.Contracts;
using MineTra.Components.Gateway;
using DrameNix.Common;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    public class ExtendedSipInstance : IExtendedSipInstance
    {
        /// <summary>
        /// The parameterless constructor leaves every property at its default, with null strings
        /// and false flags.
        /// </summary>
        public ExtendedSipInstance() { }

        #region IExtendedSipInstance Members

        public string CallInstanceId { get; set; }
        public string RemoteTag { get; set; }
        public string LocalTag { get; set; }
        public bool IsPrivacyOn { get; set; }
        public bool IsHeld { get; set; }
        public bool IsSelf { get; set; }
        #endregion
    }
}
