// Stands in for the processor manager contract that ProcessorManager implements.
using System;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Cisco;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Standard;
using ICAbtoPhoneClass = DrameNix.Common.Pbx.ICAbtoPhoneClass;

namespace C9CallTypes.Pbx.Services.SipServices
{
    /// <summary>
    /// The only way to reach the Cisco and the standard SIP processors.
    /// </summary>
    public interface IProcessorManager : IDisposable
    {
        ICiscoSipProcessor CiscoProcessor { get; }
        IStandardSipProcessor StandardProcessor { get; }

        /// <summary>
        /// The SIP engine both processors drive.
        /// </summary>
        ICAbtoPhoneClass CAbtoPhoneClass { get; }
        void Setup();
        void TearDown();
    }
}
