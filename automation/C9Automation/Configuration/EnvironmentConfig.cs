namespace C9Automation.Configuration
{
    /// <summary>
    /// Bound from the EnvironmentConfig section. RestUrl drives the client's -r URL, and ApiUrl
    /// supplies the default OAuth region.
    /// </summary>
    public class EnvironmentConfig
    {
        public Environment Environment { get; set; }

        public BlueGreenRegionConfig RestUrl { get; set; } = new BlueGreenRegionConfig();

        public BlueGreenRegionConfig ApiUrl { get; set; } = new BlueGreenRegionConfig();

        /// <summary>
        /// When set (e.g. "http://127.0.0.1:5080"), every API is reached at this address instead of
        /// the host name built from the environment, slot and region: this is how the clients are
        /// pointed at the local replacement of the back end.
        /// </summary>
        public string BaseUrl { get; set; }
    }

    public class BlueGreenRegionConfig
    {
        /// <summary>
        /// Null leaves the blue/green suffix out of the built host name.
        /// </summary>
        public string BlueGreen { get; set; }

        public Region? Region { get; set; }
    }
}
