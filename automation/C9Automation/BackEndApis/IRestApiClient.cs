// Stands in for C9Automation.BackEndApis.IRestApiClient, which the clients implement but the parts do not hold: written from its implementers.
namespace C9Automation.BackEndApis
{
    /// <summary>
    /// A client of one back-end API.
    /// </summary>
    public interface IRestApiClient : IRestClient
    {
    }
}
