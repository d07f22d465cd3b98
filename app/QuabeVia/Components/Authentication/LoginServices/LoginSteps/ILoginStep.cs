// Stands in for ILoginStep, which no part holds: the step of a login, as the steps write it.
namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using QuabeVia.Components.Authentication.LoginServices.Context;

    public interface ILoginStep
    {
        Task<LoginStepResult<T>> StartAsync<T>(bool loadLocalCache, TimeSpan timeoutSpan, ILoginStateContextPublisher stateContextPublisher, CancellationTokenSource cancellationTokenSource, params object[] parameters) where T : class;
    }
}
