/*
 * Two read-only flags: whether privacy is enabled, and whether it starts on.
 */
namespace DrameNix.Common{
    public interface IPrivacyService{
        bool IsPrivacyEnabled { get; }

        bool IsPrivacyDefaultOn { get; }
    }
}
