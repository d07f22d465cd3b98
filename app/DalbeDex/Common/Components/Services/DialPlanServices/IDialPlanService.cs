using DalbeDex.Common.Models;

namespace DalbeDex.Common.Components.Services.DialPlanServices
{
  /// <summary>
  /// Service governing how dial plans are applied.
  /// </summary>
  public interface IDialPlanService
  {
    /// <summary>
    /// Updates the dial plan with new content.
    /// </summary>
    void UpdateDialPlan(string plan, string name, string options);
    
    /// <summary>
    /// Translates a phone number with dial plan.
    /// </summary>
    /// <param name="dialedNumber">The original dialed number.</param>
    /// <returns>Number after translation</returns>
    string TranslateDialedNumber(string dialedNumber);
    /// <summary>
    /// Retrieves the name of the dial plan.
    /// </summary>
    string DialPlanName();

    /// <summary>
    /// Sets up the dial plan.
    /// </summary>
    void Setup();
    /// <summary>
    /// Get rid of dial plan.
    /// </summary>
    void TearDown();
  }

}
