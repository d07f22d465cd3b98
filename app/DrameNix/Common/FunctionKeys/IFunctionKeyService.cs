using System.Collections.Generic;
using System.Threading.Tasks;

namespace DrameNix.Common.FunctionKeys
{
    /// <summary>
    /// Holds the three key assignments and keeps their state in step with device requests.
    /// </summary>
    public interface IFunctionKeyService
    {
        /// <summary>
        /// Update the key with the requested state,
        /// this either occurs from a CD/BB O toggle request
        /// or a Handler.Toggle request
        /// </summary>
        /// <param name="key"></param>
        /// <param name="state"></param>
        void UpdateFunctionKeyState(MappedFunctionKey key, FunctionState state);

        /// <summary>
        /// The marquee style labels for the group buttons
        /// these come from a CD response
        /// </summary>
        /// <param name="group"></param>
        /// <param name="label"></param>
        void UpdateGroupLabel(MappedFunctionKey group, string label);

        /// <summary>
        /// Handler used where no function is assigned.
        /// </summary>
        IFunctionKeyHandler EmptyFunctionKey { get; }

        List<IFunctionKeyHandler> AllFunctionKeys { get; }

        /// <summary>
        /// Logon and logoff bracket the use of the key assignments.
        /// </summary>
        void OnLogOn();

        void OnLogOff();

        IFunctionKeyHandler LeftFunctionKey { get; set; }

        IFunctionKeyHandler MiddleFunctionKey { get; set; }

        IFunctionKeyHandler RightFunctionKey { get; set; }

        /// <summary>
        /// Will Save only left, right & middle function key settings
        /// For centralised AND local storage
        /// </summary>
        /// <returns></returns>
        Task<bool> SaveFunctionKeysAsync(IFunctionKeyHandler functionKey1, IFunctionKeyHandler functionKey2, IFunctionKeyHandler functionKey3);
    }
}
