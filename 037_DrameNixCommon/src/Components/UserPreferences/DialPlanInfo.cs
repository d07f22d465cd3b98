/*
 * Carries one dial plan record: its id, name, dialing rules text, owning firm id and a simple
 * flag.
 */
namespace DrameNix.Common.Components.UserPreferences
{
    public class DialPlanInfo
    {
        #region Public Properties
        public int id { get; set; }
        public string dialPlanName { get; set; }
        public string dialingRules { get; set; }
        public int firmId { get; set; }
        public bool simple { get; set; } 
        #endregion
    }
}
