// Stands in for ILogoffStep, which no part holds: the step of a logoff, as the steps write it.
namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
    using System.Threading.Tasks;

    using QuabeVia.Components.Authentication.LoginServices.LoginSteps;

    public interface ILogoffStep
    {
        Task<StepResult> StartAsync(bool isShutDown);
    }
}
