/*
 * Holds the mapping that every button needs and leaves drawing (Refresh) and press handling
 * (OnButtonPressed) to subclasses.
 */
using C9ButtonBoard.Contracts;

namespace QuabeVia.Components.ButtonBoard.UsbNew.Buttons
{
    public abstract class ButtonBoardButtonBase : IButtonBoardButton
    {
        public abstract ButtonType ButtonType { get; }

        public IMapping Mapping { get; private set; }

        /// <summary>
        /// Returns this so that creating and initializing a button can be chained. Subclasses
        /// dereference Mapping, so this must run first.
        /// </summary>
        public virtual IButtonBoardButton Initialize(IMapping mapping)
        {
            Mapping = mapping;

            return this;
        }

        public abstract void Refresh(IButtonBoardService buttonBoardService, ButtonBoardMode mode);

        public abstract void OnButtonPressed(IButtonBoardService buttonBoardService, IButtonBoardMode mode, bool isKeyDown);
    }
}
