namespace DrameNix.Common.EnhancedDirectory;

using Prism.Mvvm;

/// <summary>
/// Stores the additional information required to complete an Add request from Enhanced Directory
/// </summary>
public class EnhancedDirectoryAddParameters
{
    /// <summary>
    /// Full endpoint Enhanced Directory wants to query, for example
    /// - people/{id}?pull=
    /// - groups/{id}?pull=
    /// </summary>
    public readonly string QueryEndpoint;

    /// <summary>
    /// The fields we want to query from the API, for example
    /// - [
    ///       concept/id name/first name/last group/ids
    ///   ]
    /// </summary>
    public readonly string QueryPullParameters;

    /// <summary>
    /// Both values are stored as given and are read-only afterwards; the host object builds them
    /// from a validated concept/id.
    /// </summary>
    public EnhancedDirectoryAddParameters(string queryEndpoint, string queryPullParameters)
    {
        QueryEndpoint = queryEndpoint;
        QueryPullParameters = queryPullParameters;
    }
}
