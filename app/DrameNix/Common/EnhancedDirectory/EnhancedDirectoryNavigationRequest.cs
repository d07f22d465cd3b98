namespace DrameNix.Common.EnhancedDirectory;

/// <summary>
/// This class is meant to store data about a received request from within a WebView2 component
/// </summary>
public class EnhancedDirectoryNavigationRequest
{
    /// <summary>
    /// Describes what an external navigation request was for
    /// </summary>
    public EnhancedDirectoryNavigationRequestType RequestType { get; }

    /// <summary>
    /// Associated parameter, passed by <see cref="IHostObject"/> to complete a request
    /// </summary>
    public string Parameter { get; }

    /// <summary>
    /// Pairs a request type with its raw string argument; both are fixed at construction and can't
    /// be changed later.
    /// </summary>
    public EnhancedDirectoryNavigationRequest(
        EnhancedDirectoryNavigationRequestType requestType,
        string parameter)
    {
        RequestType = requestType;
        Parameter = parameter;
    }
}
