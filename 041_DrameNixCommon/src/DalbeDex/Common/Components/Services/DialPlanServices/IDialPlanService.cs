/*
 * Contract for a dial-plan service: load a plan with its name and options, translate dialed
 * numbers, report the plan name, set up and tear down.
 */
namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    public interface IDialPlanService
    {
        void UpdateDialPlan(string plan, string name, string options);
        string TranslateDialedNumber(string dialedNumber);
        string DialPlanName();
        void Setup();
        void TearDown();
    }
}
