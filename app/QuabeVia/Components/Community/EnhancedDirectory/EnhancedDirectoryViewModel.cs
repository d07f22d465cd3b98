/*
 * View model for the enhanced directory view. It records through IsOpen whether the view is
 * currently loaded: it sets the flag to true in OnLoaded and back to false in OnUnloaded. It also
 * exposes the notification service and the container provider.
 */
using QuabeVia.Components.DialBoard;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.EnhancedDirectory;
using C9Logging.Contracts;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using System.Windows;
using QuabeVia.Components;

namespace QuabeVia.Components.Community.EnhancedDirectory
{
    /// <summary>
    /// Relies on SelectableViewModelBase to call OnLoaded and OnUnloaded, and runs the base logic
    /// before changing IsOpen.
    /// </summary>
    public class EnhancedDirectoryViewModel : SelectableViewModelBase, IEnhancedDirectoryViewModel
    {
        public INotificationService NotificationService { get; }
        public IContainerProvider Container { get; }

        public EnhancedDirectoryViewModel(INotificationService notificationService, IContainerProvider container)
        {
            NotificationService = notificationService;
            Container = container;
        }

        /// <summary>
        /// False until the first OnLoaded call.
        /// </summary>
        private bool _isOpen;

        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // Compares the stored value with the new value, so the setter
                // is ignored whenever IsOpen already equals the new value.
                if (_isOpen == value)
                {
                    return;
                }
                SetProperty(ref _isOpen, value);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            IsOpen = true;
        }

        public override bool OnUnloaded()
        {
            base.OnUnloaded();
            IsOpen = false;
            // Returns true after every unload, whatever the base call returned.
            return true;
        }
    }
}
