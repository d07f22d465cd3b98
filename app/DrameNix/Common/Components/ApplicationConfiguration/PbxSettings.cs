/*
 * Holds start and screen-state flags plus a screen position, as plain doubles and bools with no
 * range checks.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class PbxSettings
    {
        public bool AutoStartC2C { get; set; }
        public bool C2CScreenOpen { get; set; }
        public double C2CScreenLeft { get; set; }
        public double C2CScreenTop { get; set; }
        public bool C2CScreenHasBeenOpenedBefore { get; set; }
        public bool C2CScreenMaximised { get; set; }
        public bool LineAttributesEnabled { get; set; }
    }
}
