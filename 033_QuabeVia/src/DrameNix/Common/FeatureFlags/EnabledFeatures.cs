/*
 * Feature flag enumeration that declares only a None value of zero.
 */
namespace DrameNix.Common.FeatureFlags
{
    public enum EnabledFeatures
    {
        None = 0
    }
}
