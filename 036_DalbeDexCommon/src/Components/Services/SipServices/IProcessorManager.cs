using DrameNix.Common.Pbx;
using System;

namespace DalbeDex.Common.Components.Services.SipServices
{
  /// <summary>
  /// This will be the only way to access the CiscoSipProcessor and the StanardSipProcessor.
  /// </summary>
  public interface IProcessorManager : IDisposable
  {
    /// <summary>
    /// Cisco and standard SIP processors are reached only through this manager.
    /// </summary>
    ICiscoSipProcessor CiscoProcessor { get; }
    IStandardSipProcessor StandardProcessor { get; }
    /// <summary>
    /// The underlying SIP phone component used by the processors.
    /// </summary>
    ICAbtoPhoneClass CAbtoPhoneClass { get; }
    void Setup();
    void TearDown();
  }
}
