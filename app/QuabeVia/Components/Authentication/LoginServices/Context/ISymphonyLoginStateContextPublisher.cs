/*
 * Publish takes a Symphony status code and returns a login state context publisher.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    public interface ISymphonyLoginStateContextPublisher : ILoginStateContextPublisher
    {
        ILoginStateContextPublisher Publish(SymphonyLoginStatusCode statusCode);
    }
}
