/*
 * Holds the trader executable path and startup arguments that ConfigurationService fills; the
 * setter refuses arguments that carry user or password flags.
 */
namespace C9Automation.Configuration
{
    public class TraderConfig
    {
        public string StartupArgs
        {
            get => _startupArgs;
            set
            {
                // Matches the flags only with a space on each side.
                if (value.Contains(" -u ") || value.Contains((" -p ")))
                {
                    throw new System.ArgumentException("Startup arguments can not contain username or passwords");
                }

                _startupArgs = value;
            }
        }

        private string _startupArgs = string.Empty;

        public string TraderExePath { get; set; } = string.Empty;
    }
}
