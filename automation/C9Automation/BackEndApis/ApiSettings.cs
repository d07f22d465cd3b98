/*
 * Describes how to reach a back-end API and turns that description into a base URI. Settings can
 * be copied property by property, built from an EnvironmentConfig, or turned back into one.
 * GetBaseUri prefers an explicit BaseUrl. Otherwise it builds the host from the API name, an
 * optional blue/green label, an optional region and the environment, then appends the port.
 */
using System;
using System.Text;
using C9Automation.Configuration;

namespace C9Automation.BackEndApis
{
    public class ApiSettings
    {
        public string Protocol { get; set; } = "https";
        public string ApiName { get; set; }
        public string BlueGreen { get; set; }
        public Region? Region { get; set; }
        public Configuration.Environment Environment { get; set; }
        
        public int Port { get; set; } = 443;

        public string C9ContentType { get; set; } = "UNKNOWN";

        /// <summary>
        /// See <see cref="EnvironmentConfig.BaseUrl"/>: when set, GetBaseUri returns it as it is.
        /// </summary>
        public string BaseUrl { get; set; }

        public ApiSettings()
        {
        }
        
        /// <summary>
        /// Copies each property, so reassigning properties on the copy leaves the source unchanged.
        /// </summary>
        public ApiSettings(ApiSettings apiSettings) : this()
        {
            this.Protocol = apiSettings.Protocol;
            this.ApiName = apiSettings.ApiName;
            this.BlueGreen = apiSettings.BlueGreen;
            this.Region = apiSettings.Region;
            this.Environment = apiSettings.Environment;
            this.Port = apiSettings.Port;
            this.C9ContentType = apiSettings.C9ContentType;
            this.BaseUrl = apiSettings.BaseUrl;
        }

        /// <summary>
        /// Reads only environment, blue/green, region and base URL from the config. ApiName stays
        /// null, and protocol, port and content type keep their defaults, so ApiName should be set
        /// before GetBaseUri is used without a BaseUrl.
        /// </summary>
        public ApiSettings(EnvironmentConfig environmentConfig) : this()
        {
            this.Environment = environmentConfig.Environment;
            this.BlueGreen = environmentConfig.ApiUrl.BlueGreen;
            this.Region = environmentConfig.ApiUrl.Region;
            this.BaseUrl = environmentConfig.BaseUrl;
        }
        
        /// <summary>
        /// RestUrl is a new empty BlueGreenRegionConfig because these settings hold no RestUrl
        /// values.
        /// </summary>
        public EnvironmentConfig GetEnvironmentConfig()
        {
            return new EnvironmentConfig()
            {
                Environment = this.Environment,
                RestUrl = new BlueGreenRegionConfig(),
                ApiUrl = new BlueGreenRegionConfig() {BlueGreen = this.BlueGreen, Region = this.Region},
                BaseUrl = this.BaseUrl
            };
        }


        /// <summary>
        /// Returns the Base URL for the endpoint specified in the settings instance.
        /// </summary>
        public Uri GetBaseUri()
        {
            // An explicit BaseUrl takes precedence over every other setting, including Protocol
            // and Port.
            if (!string.IsNullOrEmpty(BaseUrl))
            {
                return new Uri(BaseUrl);
            }

            StringBuilder uriSb = new StringBuilder($"{Protocol}://");

            // Special Purposes.  UGH...
            if (ApiName == "managementapi")
            {
                // The API name managementapi maps to the host prefix apiproxy; any other name is
                // used as the prefix directly.
                uriSb.Append("apiproxy");
            }
            else
            {
                uriSb.Append($"{ApiName}");
            }
            
            if (BlueGreen != null)
            {
                uriSb.Append($"-{BlueGreen}");
            }

            if (Region.HasValue)
            {
                uriSb.Append($".{Region}");
            }

            // The port is always written out, even when it equals the protocol default.
            uriSb.Append($".{Environment}.services.example:{Port}");
            
            return new Uri(uriSb.ToString());
        }
    }
}
