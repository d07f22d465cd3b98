namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// ViewModels that implement this interface allow their Window's DoneButton
    /// to be automatically bound in the control base of settings child windows.
    /// </summary>
    public interface IHasDoneButtonViewModel
    {
        /// <summary>
        /// The settings child window base binds its Done button to this flag.
        /// </summary>
        bool IsDoneBtnEnabled { get; set; }
    }
}
