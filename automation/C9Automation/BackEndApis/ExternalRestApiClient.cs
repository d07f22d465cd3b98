/*
 * A RestClient whose requests are signed by an HmacAuthenticator using the settings' base URI and
 * the key pair.
 */
namespace C9Automation.BackEndApis
{
    public class ExternalRestApiClient : RestClient, IRestApiClient
    {
        public ExternalRestApiClient(ApiSettings apiSettings, ApiKeyPair apiKeyPair) : base(apiSettings, new HmacAuthenticator(apiSettings.GetBaseUri(), apiKeyPair))
        {
        }
    }
}
