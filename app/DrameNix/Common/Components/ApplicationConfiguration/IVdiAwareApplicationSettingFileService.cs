using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    // This service is aware of VDI. It takes into account of an VDI override mode "required" or "not required".
    // The VDI override mode is determined by a p2p control message called "Do VDI in mode" sent by a Cloudhub. 

    // Example 1)
    // If T2 is connected to a Cloudhub, the Cloudhub sends "Do VDI in mode" message to T2 with "not required" mode.
    // Now T2 uses its app.config and user.config to work with.

    // Example 2)
    // If T2 is connected to a VDI in L2S Cloudhub mode with a hexadecimal RPC Address in use_rpc_proxy app.config setting,
    // then the VDI sends "Do VDI in mode" message to T2 with "required" mode. In this case ProxyInfo and the RPC Address used to connect
    // the L2S Cloudhub in mode_setting app.config are overridden while reading the app.config file and user.config file.
    // The user.config file is not changed.
    // If T2 is connected to a VDI in Dalmemex Server mode, the VDI sends "Do VDI in mode" message to T2 with "required" mode.
    // In this case, no overriding happens.


    //  OverrideMode between Traders and Cloudhubs
    //
    //  Scenarios List
    //  Trader in thick or thin mode connected to cloudhub in L2S mode => 'Do VDI in mode' reports '0' and OverrideMode 'NotRequired'  
    //  Trader in thick or thin mode connected to cloudhub in Dalmemex Central Service mode => 'Do VDI in mode' reports '1' and OverrideMode 'NotRequired'    
    //  Trader running from VDI connected to cloudhub in L2S => 'Do VDI in mode' reports '0' and OverrideMode 'Required'   
    //  Trader running from VDI connected to cloudhub in Dalmemex Central Service => 'Do VDI in mode' reports '1' and OverrideMode 'NotRequired'   

    //  Invalidation cases
    //  Trader disconnected from the cloudhub with cloudhub mode equal to L2S:
    //  o   Trader running in thick or thin mode =>
    //      “Do VDI in mode” stays defined and `OverrideMode` stays existing; relating applications are not re-initialised.
    //      Trader restart is required to connect and synchronise with new Cloudhub.
    //  o   Trader running from VDI =>
    //      “Do VDI in mode” stays 0 and `OverrideMode` stays `Required`; relating applications are re-initialised from local settings, cache and app.config.

    // Trader disconnected from the cloudhub with cloudhub mode equal to Dalmemex Server:
    //  o   Trader running in thick or thin mode =>
    //      “Do VDI in mode” stays 1 and `OverrideMode` stays `NotRequired`; relating applications are re-initialised from cache and app.config.
    //      “Do VDI in mode” stays 0 and `OverrideMode` stays `NotRequired`; relating applications are re-initialised from local settings, cache and app.config **for T1** 
    //  o   Trader running from VDI =>
    //      “Do VDI in mode” stays 0 and `OverrideMode` stays `Required`; relating applications are re-initialised from local settings, cache and app.config.**for T2 which runs on VDI**

    public interface IVdiAwareApplicationSettingFileService<T> : IApplicationSettingsFileService<T>
        where T : IDictionarySettings
    {
        /// <summary>
        /// Stays NotConfigured until InitVdiMode is called.
        /// </summary>
        OverrideMode OverrideMode { get; }
        /// <summary>
        /// The useRpcProxy value is logged with the mode under the Do VDI in mode message.
        /// </summary>
        void InitVdiMode(VdiMode vdiMode, int useRpcProxy);
    }
}
