namespace DrameNix.Common.Components.UserPreferences
{
    /// <summary>
    /// Which dial plan product is in use; zero turns the feature off.
    /// </summary>
    public enum DialPlanProduct
    {
        FeatureDisabled = 0,
        CloudDialTone = 1,
        ClickToCall = 2,

        // Members below are added from the callers: the same values under the names they use.
        PbxContactCenter = ClickToCall,
        Pbx = ClickToCall,
        PBX = ClickToCall,
        CloudCallCenter = ClickToCall,
        CDT = CloudDialTone,
        NONE = FeatureDisabled,
        // The audio wizard's name for the PBX (click-to-call) product.
        SwitchUs = ClickToCall
    }
}
