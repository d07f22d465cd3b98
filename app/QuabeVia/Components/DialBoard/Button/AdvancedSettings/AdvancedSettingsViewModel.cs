/*
 * Drives the advanced settings dialog through Prism's dialog service. The caller must pass a
 * Settings object under the settings key, and it becomes the bound Settings. Save persists and
 * closes only when the settings report CanSave. CloseCommand logs a KPI event and closes without
 * saving. Whether the dialog may close is left to the settings' CanClose.
 */
namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings;

using DrameNix.Common;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using C9Logging.Contracts;

public class AdvancedSettingsViewModel : BindableBase, IDialogAware
{
    public const string SettingsKey = "settings";

    private readonly ILogService _logService;
    private ISettings _settings;

    public AdvancedSettingsViewModel( ILogService logService )
    {
        this._logService = logService;
        this.CloseCommand = new DelegateCommand<object>( this.CloseDialog );
        this.SaveCommand = new DelegateCommand( this.Save );
        this.RevertLabelCommand = new DelegateCommand<UIElement>(this.RevertLabel);
    }

    private void Save()
    {
        if (!this.Settings.CanSave)
        {
            return;
        }

        this.Settings.Save();
        // Both the save and the cancel paths raise RequestClose with a null result.
        this.RequestClose?.Invoke( null );
    }

    public event Action<IDialogResult> RequestClose;

    public DelegateCommand<object> CloseCommand { get; }

    public DelegateCommand SaveCommand { get; }

    public DelegateCommand<UIElement> RevertLabelCommand { get; }

    public string Title => "Advanced Settings";
    public ISettings Settings
    {
        get =>
            this._settings;
        set =>
            this.SetProperty(ref this._settings, value);
    }
    public bool CanCloseDialog()
    {
        // Reads the field directly, so OnDialogOpened must already have set Settings, or this
        // throws.
        return this._settings.CanClose;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Clearing first ensures that settings from an earlier opening don't survive a failed
        // lookup.
        this.Settings = null;
        // The lookup asks for the concrete Settings type, not just ISettings.
        if (parameters.TryGetValue(SettingsKey, out Settings settings))
        {
            this.Settings = settings;
        }
        else
        {
            throw new ArgumentException( $"Parameter `{SettingsKey}` is required" );
        }
    }

    private void RevertLabel(UIElement element)
    {
        // The label is reverted only when the passed element is disabled.
        if (element.IsEnabled is false)
        {
            this.Settings.RevertLabel();
        }
    }

    private void CloseDialog( object button )
    {
        this._logService.Kpi( "Advanced Settings Save Canceled" );
        this.RequestClose?.Invoke( null );
    }
}
