using System.Configuration;
using System.Reflection;


namespace DrameNix.Common.Config
{


    /// <summary>
    /// Defines strongly typed properties for all the application settings read from  the applications configuration file.
    /// </summary>
    public class AppSettings : IAppSettings
    {
        /// <summary>
        /// A missing, empty or unparsable "AutoUpdate" entry counts as true, and only an explicit
        /// "false" turns updating off.
        /// </summary>
        public bool AutoUpdate 
        { 
            get 
            {
                if (!bool.TryParse(ConfigurationManager.AppSettings.Get("AutoUpdate"), out bool result))
                {
                    return true;
                }

                return result;
            } 
        }

        /// <summary>
        /// Application build version
        /// </summary>
        public string Version
        {
            get
            {
                return string.Format("DORBEDEX v{0} {1}", Assembly.GetExecutingAssembly().GetName().Version,
                    AutoUpdate ? "" : "m");
            }
        }

    }

}
