/*
 * Base for board keys: Initialize stores the mapping and returns the same instance so creation can
 * chain. Each subclass draws itself in Refresh from the mode enum and forwards presses to the
 * current mode object in OnButtonPressed.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Elements.Buttons;
using C9ButtonBoard.Contracts.Modes;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.Mapping;

namespace C9ButtonBoard.Elements.Buttons
{
    public abstract class ButtonBoardButtonBase : IButtonBoardButton
    {
        public IMapping Mapping { get; private set; }

        public abstract ButtonType ButtonType { get; }

        public virtual IButtonBoardButton Initialize(IMapping mapping)
        {
            Mapping = mapping;
            return this;
        }

        public abstract void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode);
        public abstract void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown);
    }
}
