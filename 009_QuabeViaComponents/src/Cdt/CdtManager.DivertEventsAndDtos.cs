/*
 * Keeps each extension view model in step with divert notifications, and declares small data
 * holders and a tooltip converter for registration status. Each of the three handlers takes the
 * notification payload, queues its work with Task.Run, finds the matching view model in Extensions
 * by ExtensionId, and updates one part of its divert state. After any match, each handler
 * recomputes the shared UseCdtDivertIcon flag across all extensions and raises
 * OnCdtExtDivertStatusChanged. An unknown extension id only logs a warning. The handlers touch
 * nothing else, so the updates reach the rest of the manager through the view models and that one
 * flag.
 */
using MineTra.Contracts;
using DalbeDex.Common.Connectors;
using DrariRia;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components;
using DrameNix.Common.Components.ButtonBoard.ButtonStrategies;
using DrameNix.Common.Components.Caching;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Chats;
using DrameNix.Common.Components.GatewayConnection;
using DrameNix.Common.Components.Groups;
using DrameNix.Common.Components.Ntp;
using DrameNix.Common.Components.Page;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Actions;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Event;
using DrameNix.Common.Facades.ExtensionEventAgregator;
using DrameNix.Common.Facades.ExtensionEventAgregator.Events;
using DrameNix.Common.Facades.ExtensionEventAgregator.Events.EventArgs;
using DrameNix.Common.Models.Types;
using DrameNix.Common.Packets.ChatMessages;
using DrameNix.Common.Security;
using DrameNix.Common.Services;
using DrameNix.Common.Services.Authentication;
using DrameNix.Contracts;
using DrameNix.Framework;
using DrameNix.Framework.Components;
using DrameNix.Framework.Components.Audio;
using DrameNix.Framework.Components.Localize;
using DrameNix.Framework.Components.NotificationBanner;
using DrameNix.Framework.Extensions;
using DrameNix.Framework.Extensions.HotDesk.Models;
using DrameNix.Framework.Helpers;
using DrameNix.Framework.Valuables;
using C9SymphonyIntegration.Contracts;
using C9Theme;
using QuabeVia.Components.ActiveLine;
using QuabeVia.Components.ActiveLine.ExtensionBoxOn;
using QuabeVia.Components.ActiveLine.ExtensionRedial;
using QuabeVia.Components.ActiveLine.ExtensionRedial.Interfaces;
using QuabeVia.Components.Behaviors.Filtering.ViewModels;
using QuabeVia.Components.Cdt.Contracts;
using QuabeVia.Components.Cdt.Contracts.Enums;
using QuabeVia.Components.ContactList;
using QuabeVia.Components.DeskphoneCommandViewer;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.ExtensionAppearances.AppearanceColourExtension;
using QuabeVia.Components.ExtensionInfo;
using QuabeVia.Components.FavouriteNumbers;
using QuabeVia.Components.HelpMeHandle;
using QuabeVia.Components.LineAppearance.Interfaces;
using QuabeVia.Components.PersonalChat;
using QuabeVia.Components.Playlists;
using QuabeVia.Components.PredictiveSearch;
using QuabeVia.Components.Recording;
using QuabeVia.Components.RemoteControl;
using QuabeVia.Components.RemoteControl.RemoteControlStrategies;
using QuabeVia.Components.SpeedDial;
using QuabeVia.Components.TelephonyWidget;
using QuabeVia.Components.TextMessaging.ChatExtensions;
using QuabeVia.Components.UpdateApp;
using QuabeVia.Components.VoiceConnect;
using QuabeVia.Components.VoiceConnect.Interfaces;
using QuabeVia.Components.VoiceConnect.PrivateTransfer.HandlerStrategies;
using QuabeVia.Dto;
using QuabeVia.Models;
using QuabeVia.Models.Settings;
using QuabeVia.Properties;
using QuabeVia.Util;
using CefSharp;
using Microsoft.Toolkit.Uwp.Notifications;
using MoreLinq;
using Newtonsoft.Json;
using NLog;
using NLog.Fluent;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;

namespace QuabeVia.Components.Cdt
{
    public partial class CdtManager : BindableBase, ICdtManager, ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>, IRegistrable
    {

        /// <summary>
        /// Applies a per-extension divert on/off change by copying both DivertStatus and
        /// DivertTarget onto the matching view model.
        /// </summary>
        private void CdtUserExtensionDivertStatusChanged(object sender, DrameNix.Common.Event.EventArgs<DrariRia.Dto.DivertNotification> e)
        {
            var divertNotification = e.Data;
            // The handler returns as soon as the work is queued, so the view model may be updated
            // after the event source has moved on.
            Task.Run(async () =>
            {
                // Only the first view model with this ExtensionId is updated; any later entries
                // with the same id are left alone.
                var extensionViewModel =
                    Extensions.FirstOrDefault(x => x.ExtensionId == divertNotification.CdtUserExtensionDivertStatus.ExtensionId);
                // When no view model matches, nothing is changed and the event is not raised; only
                // a warning with the id is logged.
                if (extensionViewModel != null)
                {
                    extensionViewModel.DivertStatus =
                        divertNotification.CdtUserExtensionDivertStatus.DivertStatus;
                    extensionViewModel.DivertTarget =
                        divertNotification.CdtUserExtensionDivertStatus.DivertTarget;
                    // The icon flag is rebuilt from every extension, not from this notification
                    // alone. For example, with extensions A and B both diverted, clearing A still
                    // leaves the flag true because B's DivertStatus is true.
                    UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);
                    // The null-conditional call does nothing when there are no subscribers.
                    OnCdtExtDivertStatusChanged?.Invoke();
                }
                else
                    _logService.Warn(
                        $"Extension id {divertNotification.CdtUserExtensionDivertStatus.ExtensionId} does not exist.");
            });
        }

        /// <summary>
        /// Replaces the list of divert targets shown for one extension with the Target strings from
        /// the notification.
        /// </summary>
        private void CdtExtensionDivertStatusReceived(object sender, DrameNix.Common.Event.EventArgs<DrariRia.Dto.CdtExtensionDivertLists> e)
        {
            var divertNotification = e.Data;
            Task.Run(async () =>
            {
                var extensionViewModel = Extensions.FirstOrDefault(x => x.ExtensionId == divertNotification.ExtensionId);
                if (extensionViewModel != null)
                {
                    // The new collection keeps the order of DivertTargets, and an empty
                    // DivertTargets gives an empty list rather than null.
                    extensionViewModel.DivertTargetList =
                        new ObservableCollection<string>(divertNotification.DivertTargets.Select(x => x.Target));
                    // Recomputes the icon and raises the same event as the other handlers, so
                    // listeners refresh in one way for all three notification kinds.
                    UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);
                    OnCdtExtDivertStatusChanged?.Invoke();
                }
                else
                    _logService.Warn(
                        $"Extension id {divertNotification.ExtensionId} does not exist.");
            });
        }
        /// <summary>
        /// Stores the management payload's Divert value on the matching extension, with the same
        /// lookup, icon and event steps as the other two handlers.
        /// </summary>
        private void CdtUserExtensionDivertManagementReceived(object sender, DrameNix.Common.Event.EventArgs<DrariRia.Dto.CdtUserExtensionDiverManagement> e)
        {
            var divertNotification = e.Data;
            Task.Run(async () =>
            {
                var extensionViewModel = Extensions.FirstOrDefault(x => x.ExtensionId == divertNotification.ExtensionId);
                if (extensionViewModel != null)
                {
                    extensionViewModel.Divert = divertNotification.Divert;
                    UseCdtDivertIcon = Extensions.Any(d => d.DivertStatus);
                    OnCdtExtDivertStatusChanged?.Invoke();
                }
                else
                    _logService.Warn($"Extension id {divertNotification.ExtensionId} does not exist.");
            });
        }

    }

    /// <summary>
    /// Holds a list of C9Ref entries. The property is get-only and set to an empty list in the
    /// constructor, so the reference never changes but entries can be added.
    /// </summary>
    public class ParticipantsDto
    {
        public IList<C9Ref> Participants { get; }

        public ParticipantsDto()
        {
            Participants = new List<C9Ref>();
        }
    }

    /// <summary>
    /// Wraps one reference string. It can only be set through the constructor.
    /// </summary>
    public class C9Ref
    {
        public string C9RefNum { get; }

        public C9Ref(string c9refNum)
        {
            C9RefNum = c9refNum;
        }
    }

    /// <summary>
    /// Pairs a conference id with a string-to-string map of socket ids. The map starts empty rather
    /// than null, but its setter allows it to be replaced.
    /// </summary>
    public class SocketResponseInfo
    {
        public Dictionary<String, String> SocketIds { get; set; }

        public String ConferenceId { get; set; }

        public SocketResponseInfo()
        {
            SocketIds = new Dictionary<string, string>();
        }
    }
    /// <summary>
    /// Same shape as SocketResponseInfo, but keyed to a meeting id instead of a conference id.
    /// </summary>
    public class UnsupervisedSocketResponseInfo
    {
        public Dictionary<String, String> SocketIds { get; set; }

        public String MeetingId { get; set; }

        public UnsupervisedSocketResponseInfo()
        {
            SocketIds = new Dictionary<string, string>();
        }
    }

    /// <summary>
    /// One-way WPF converter that turns a CdtRegistrationStatus into tooltip text. The
    /// ValueConversion attribute declares the source and target types for tools.
    /// </summary>
    [ValueConversion(typeof(CdtRegistrationStatus), typeof(string))]
    public class CdtRegistrationStatusToTooltipConverter : DrameNix.Common.Converters.CachedMarkupExtension, IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a CdtRegistrationStatus, including null, falls through to
            // "Offline".
            if (value is CdtRegistrationStatus cdtStatus)
            {
                switch (cdtStatus)
                {
                    case CdtRegistrationStatus.Offline:
                        return "Offline";
                    case CdtRegistrationStatus.Partial:
                        return "Some Extensions Offline";
                    case CdtRegistrationStatus.Online:
                        return "Online";
                    // Catches values outside the three named members, such as an integer cast to
                    // the enum, and treats them as offline.
                    default:
                        return "Offline";
                }
            }

            return "Offline";
        }

        /// <summary>
        /// Returning Binding.DoNothing means edits on the target side are never written back to the
        /// source status.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
