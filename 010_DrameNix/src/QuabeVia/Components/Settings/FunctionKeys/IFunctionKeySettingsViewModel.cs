/*
 * Describes the function key settings screen. For each of the left, middle and right keys it
 * offers a mapped-key list view, a key handler and a selection command. It also carries save,
 * slider, focus volume and close members.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;
using DrameNix.Common.FunctionKeys;
using QuabeVia.Components.Authentication.LoginServices;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    public enum FunctionKeyPositionEnum
    {
        Left,
        Middle,
        Right
    }

    public interface IFunctionKeySettingsViewModel : ISelectableViewModel
    {
        ListCollectionView MappedFunctionKeysL { get; }
        ListCollectionView MappedFunctionKeysM { get; }
        ListCollectionView MappedFunctionKeysR { get; }
        IFunctionKeyHandler LeftFunctionKey { get; }
        IFunctionKeyHandler MiddleFunctionKey { get; }
        IFunctionKeyHandler RightFunctionKey { get; }
        bool CanSave { get; }
        bool IsSliderEnabled { get; }
        ICommand LeftKeySelectionCommand { get; }
        ICommand MiddleKeySelectionCommand { get; }
        ICommand RightKeySelectionCommand { get; }
        /// <summary>
        /// Lazy&lt;T&gt; defers creating the login data manager until Value is first read.
        /// </summary>
        Lazy<ILoginDataManager> LoginDataManager { get; }
        bool CloudHubOn { get; set; }
        int DefaultFocusVolume { get; set; }
        ICommand CloseViewCommand { get; }
    }
}
