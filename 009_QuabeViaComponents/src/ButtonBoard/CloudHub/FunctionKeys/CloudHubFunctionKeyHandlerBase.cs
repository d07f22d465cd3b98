/*
 * Base for CloudHub function-key handlers. Each subclass names the key it serves, and GetInstance
 * maps a key to a shared per-key instance, falling back to EmptyFunctionButton for None or any
 * unlisted key. Because instances are shared, the position stored by Register is seen by every
 * holder of that instance.
 */
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public abstract class CloudHubFunctionKeyHandlerBase : ICloudHubFunctionKeyHandler
    {
        /// <summary>
        /// This is null until a successful Register. Registering again overwrites it, so one
        /// handler tracks a single position.
        /// </summary>
        private int? _registeredPosition;

        public abstract MappedFunctionKey MappedFunction { get; }

        public bool IsRegistered(int? position)
        {
            // This is plain nullable equality: an unregistered handler matches a null position,
            // and a handler registered at 2 matches only 2.
            return _registeredPosition == position;
        }

        public bool Register(MappedFunctionKey mappedType, int? position)
        {
            // A mismatched key returns false and leaves any earlier position unchanged.
            if (mappedType == MappedFunction)
            {
                _registeredPosition = position;
                return true;
            }
            return false;
        }

        public abstract void PressButton(ICloudHubService cloudHubService, bool pressed);

        public static CloudHubFunctionKeyHandlerBase GetInstance(MappedFunctionKey key)
        {
            switch (key)
            {
                case MappedFunctionKey.DndIntercom: return DndIntercomFunctionButton.Instance;
                case MappedFunctionKey.DndDialTone: return DndDialToneFunctionButton.Instance;
                case MappedFunctionKey.DndIntercomDialTone: return DndIntercomDialToneFunctionButton.Instance;
                case MappedFunctionKey.GlobalSearch: return GlobalSearchFunctionButton.Instance;
                case MappedFunctionKey.Group1: return GroupFunctionButton.Group1Instance;
                case MappedFunctionKey.Group2: return GroupFunctionButton.Group2Instance;
                case MappedFunctionKey.Group3: return GroupFunctionButton.Group3Instance;
                case MappedFunctionKey.Group4: return GroupFunctionButton.Group4Instance;
                case MappedFunctionKey.Group5: return GroupFunctionButton.Group5Instance;
                case MappedFunctionKey.Group6: return GroupFunctionButton.Group6Instance;
                case MappedFunctionKey.Group7: return GroupFunctionButton.Group7Instance;
                case MappedFunctionKey.Group8: return GroupFunctionButton.Group8Instance;
                case MappedFunctionKey.None:
                default: return EmptyFunctionButton.Instance;
            }
        }
    }
}
