/*
 * Declares a selectable settings view model with a save flag, a login service and a Lazy login
 * data manager that is created on first Value access.
 */
using System;
using DrameNix.Common.Components.Core;
using QuabeVia.Components.Authentication.LoginServices;

namespace QuabeVia.Components.Settings.CloudHub
{
    public interface ICloudHubSettingsViewModel : ISelectableViewModel
    {
        bool CanSave { get; }
        ISoftLoginService SoftLoginService { get; }
        Lazy<ILoginDataManager> LoginDataManager { get; }
    }
}
