/*
 * Bundles the client id, secret and scope for the client-credentials grant with the ApiSettings
 * whose base URI hosts the token endpoint.
 */
namespace C9Automation.BackEndApis
{
    public class OAuthCredentials
    {
        public OAuthCredentials(ApiSettings apiSettings, string id, string secret, string scope)
        {
            this.ApiSettings = apiSettings;
            this.Id = id;
            this.Secret = secret;
            this.Scope = scope;
        }
        
        public ApiSettings ApiSettings { get; set; }
        public string Id { get; set; }
        public string Secret { get; set; }
        public string Scope { get; set; }
    }
}
