// Stands in for ILoginStateContextPublisher, which no part holds: the members of
// LoginStateContextPublisher that the login steps and strategies call.
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    using QuabeVia.Components.Authentication.LoginServices.LoginSteps;

    public interface ILoginStateContextPublisher
    {
        ILoginStateContext StateContext { get; }
        void SetStateTracker(ILoginStateContext stateContext);
        ILoginStateContextPublisher Publish(string displayMessage, bool isDetailMessage = false);
        ILoginStateContextPublisher Publish(LoginProgressState loginProgressState);
        ILoginStateContextPublisher Publish(LoginStatus loginStatus, bool append = false);
        ILoginStateContextPublisher WithBuilder();
        T WithBuilder<T>() where T : ILoginStateContextPublisher;
        void PublishAll();
    }
}
