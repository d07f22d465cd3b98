// Stands in for the user on an unsupervised conference call that the appearances list and the
// call wells select: the members its callers use, which UnsupervisedOnCallUserBase implements.
using DrameNix.Common.DialPadState;

namespace C9CallTypes.CloudDialTone.Contracts.Services
{
    public interface IUnsupervisedOnCallUser
    {
        string DisplayName { get; }

        bool IsUserMuted { get; }

        bool IsSelf { get; }

        bool DisplayCidNumber { get; }

        void Mute(InvokeSource invokeSource);

        void Drop(InvokeSource invokeSource);
    }
}
