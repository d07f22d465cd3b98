/*
 * Pairs a version string with the virtual device reporting it; both start unset.
 */
using System;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class CloudHubVersion : ICloudHubVersion
    {
        public VirtualDevice Device { get; set; }

        public string Version { get; set; }

        public CloudHubVersion()
        {
            
        }
        
    }
}
