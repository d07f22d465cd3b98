/*
 * Holds the trader executable path, the startup arguments and the credentials built from
 * configuration.
 */
using System;
using System.Collections.Generic;

namespace C9Automation.ConfigurationManagement
{
    public class TraderConfig
    {
        private string _startupArgs;
        public string TraderExePath { get; set; }
        public string StartupArgs
        {
            get => _startupArgs;
            set
            {
                // Rejects strings containing -u or -p surrounded by spaces, which keeps usernames
                // and passwords out of the argument string.
                if (value.Contains(@" -u ") || value.Contains(@" -p "))
                {
                    throw new ArgumentException("Startup arguments can not contain username or passwords");
                }

                _startupArgs = value;
            }
        }

        public List<ITraderCredentials> Credentials { get; set; }
    }
}
