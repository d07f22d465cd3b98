/*
 * Declares a disposable contract for setting the default outbound extension and finding extensions
 * by number, with separate lookups named for registered extensions.
 */
namespace C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager
{
    using System;
    using System.Threading.Tasks;
    using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;


    /// <summary>
    /// Defines an object to manage line states.
    /// </summary>
    public partial interface ILineManager : System.IDisposable
    {
        /// <summary>
        /// Takes the previous extension along with the new one and reports the outcome
        /// asynchronously as a bool.
        /// </summary>
        Task<bool> SetDefaultOutboundExtension(IExtension extension, IExtension previousExtension);

        IExtension GetDefaultOutboundExtension();

        IExtension GetRegisteredDefaultOutboundExtension();

        IExtension GetRegisteredExtensionFromNumber(string extension);

        IExtension GetExtensionFromNumber(string extension);
    }
}
