/*
 * Declares three key positions and a selectable settings view model. For each position it keeps a
 * ListCollectionView of mapped keys, a current handler and a selection command, and it also holds
 * save, slider and hub flags and a default focus volume.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;
using DrameNix.Common.FunctionKeys;
using QuabeVia.Components.Authentication.LoginServices;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    /// <summary>
    /// Left is 0, Middle 1 and Right 2, and the L, M and R members below follow the same order.
    /// </summary>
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

        bool IsSliderEnabled{ get; }

        ICommand LeftKeySelectionCommand { get; }

        ICommand MiddleKeySelectionCommand { get; }

        ICommand RightKeySelectionCommand { get; }

        Lazy<ILoginDataManager> LoginDataManager { get; }
        bool CloudHubOn { get; set; }
        int DefaultFocusVolume { get; set; }
    }
}
