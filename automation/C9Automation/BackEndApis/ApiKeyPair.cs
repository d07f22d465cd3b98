/*
 * Holds an immutable API key and secret pair, which HmacAuthenticator uses to sign requests.
 */
namespace C9Automation.BackEndApis
{
    public class ApiKeyPair
    {
        public ApiKeyPair(string key, string secret)
        {
            this.Key = key;
            this.Secret = secret;
        }

        public string Key { get; }
        public string Secret { get; }
    }
}
