/*
 * Tracks the three CloudHub function keys as left, middle and right handlers chosen from
 * AllFunctionKeys, with EmptyFunctionKey as a placeholder. It updates their state by mapped
 * function or broadcast group and saves a chosen set of three asynchronously, reporting success as
 * a bool. It also has log on and log off hooks.
 */
namespace DrameNix.Common.FunctionKeys {
    using DrameNix.Common.DialPadState;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IFunctionKeyService {
        /// <summary>
        /// Because MappedFunctionKey aliases share values, passing MasterMute here names the same
        /// key as SilenceAll.
        /// </summary>
        void UpdateFunctionKeyState(MappedFunctionKey key, FunctionState state);
        void UpdateFunctionKeyState(BroadcastGroupCode group, FunctionState state);
        void UpdateGroupLabel(BroadcastGroupCode group, string label);

        IFunctionKeyHandler EmptyFunctionKey { get; }
        List<IFunctionKeyHandler> AllFunctionKeys { get; }
        void OnLogOn();
        void OnLogOff();
        IFunctionKeyHandler LeftFunctionKey { get; set; }
        IFunctionKeyHandler MiddleFunctionKey { get; set; }
        IFunctionKeyHandler RightFunctionKey { get; set; }
        Task<bool> SaveFunctionKeysAsync(
            IFunctionKeyHandler functionKey1,
            IFunctionKeyHandler functionKey2,
            IFunctionKeyHandler functionKey3
        );
    }
}
