// Stands in for ISpInitiatedLoginManager, which no part holds: the interface that the single
// sign-on login steps implement (nothing calls them through it).
namespace QuabeVia.Components.Authentication.SAMLSso
{
    public interface ISpInitiatedLoginManager
    {
    }
}
