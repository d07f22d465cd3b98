namespace DrameNix.Common.Services
{
    /// <summary>
    /// Writes per-app registry values for the given app and url.
    /// </summary>
    public interface IRegistryService
    {
        /// <summary>
        /// Add an un-deletable string value to define an apps url for registry prefix length checking
        /// </summary>
        void AddAppUrlCapacityToRegistry(string app, string url);
    }
}
