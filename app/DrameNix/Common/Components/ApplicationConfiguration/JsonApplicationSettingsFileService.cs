/*
 * Stores application settings as a JSON file in a given folder. Get reads the file with camelCase
 * property names and returns either the settings or a fixed error text. Set overwrites the file
 * and reports success as a bool.
 */
using System.IO;
using System.Threading.Tasks;

using NLog;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    internal class JsonApplicationSettingsFileService : IApplicationSettingsFileService
    {
        private const string FILE_NAME = @"QuabeViaProps.json";
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private const string ERROR_TEXT = @"Unable to read JSON configuration file.";
        private readonly string _configurationFilePath;


        public JsonApplicationSettingsFileService(string settingsFilePath)
        {
            // The file name is fixed, so each instance works on exactly one file inside the folder
            // it is given.
            _configurationFilePath = Path.Combine(settingsFilePath, FILE_NAME);
        }

        public StringOr<ApplicationSettings> Get()
        {
            try
            {
                var json = File.ReadAllText(_configurationFilePath);
                // The camelCase resolver maps camelCase JSON names onto the settings properties.
                var settings = JsonConvert.DeserializeObject<ApplicationSettings>(json,
                    new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
                return new StringOr<ApplicationSettings>(settings);
            }
            catch (System.Exception e)
            {
                Logger.Error(e, ERROR_TEXT);
            }

            // Only reached after an exception. The caller gets the error text instead of settings,
            // and the details go to the log.
            return new StringOr<ApplicationSettings>(ERROR_TEXT);
        }

        public Task<bool> SetAsync(ApplicationSettings applicationSettings)
        {
            // Always throws NotSupportedException. Only the synchronous Set writes the file.
            throw new System.NotSupportedException();
        }

        public bool Set(ApplicationSettings applicationSettings)
        {
            try
            {
                // Written with default settings, so names keep their declared casing. Json.NET
                // still matches them when reading, because its name matching is case-insensitive.
                var s = JsonConvert.SerializeObject(applicationSettings);
                File.WriteAllText(_configurationFilePath, s);
                return true;
            }
            catch (System.Exception e)
            {
                Logger.Error(e, @"Unable to write JSON configuration file.");
            }

            return false;
        }
    }
}
