// Stands in for ILoginFactory, which no part holds: what LoginFactory offers its callers.
namespace QuabeVia.Components.Authentication.LoginServices.Strategy
{
    public interface ILoginFactory
    {
        ILoginStrategy GetLoginStrategy();
    }
}
