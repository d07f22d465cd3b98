/*
 * Wraps the audit REST API. The constructor points the shared external client at the API named
 * auditapi in the given environment and passes the key pair to the base, and one call fetches
 * trader presence.
 */
namespace C9Automation.BackEndApis.AuditApi
{
  using System.Net.Http;

  using global::C9Automation.BackEndApis.AuditApi.Domain;
  using global::C9Automation.Configuration;

  internal class AuditApiClient : ExternalRestApiClient
  {
    public AuditApiClient(EnvironmentConfig environmentConfig, ApiKeyPair apiKeyPair)
      : base(
        new ApiSettings(environmentConfig)
        {
          ApiName = "auditapi",
        },
        apiKeyPair)
    {
    }

    internal UserPresenceResponse GetTraderUserPresence()
    {
      // Sends a GET with no parameters or body and returns the reply as a UserPresenceResponse.
      return this.Send<UserPresenceResponse>(
        HttpMethod.Get,
        "/external/apis/userPresence");
    }
  }
}
