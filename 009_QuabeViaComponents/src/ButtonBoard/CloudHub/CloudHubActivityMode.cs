/*
 * Runs the CloudHub button board in activity mode. It keeps a button page and a favorite page in
 * the service's Storage and renders them as USB packets to the device's screens, but only while
 * the device is ready. It also keeps the current call well, navigators and LEDs in step with call
 * and registration changes. Page caches arrive through UpdatePages or OnLoaded and are wrapped in
 * page objects via Storage.SetPage. PageOne and PageTwo are then read back from storage for
 * rendering. Known activity items live in Storage.AllActivityItems and are floated into blank
 * slots of the favorite cache. When an item is blanked out, every known item is offered its slot
 * again.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// Mode handler whose float logic depends on page one being set before items are placed on the
    /// favorite page.
    /// </summary>
    public class CloudHubActivityMode : CloudHubModeBase
    {
        public override CloudHubMode Mode => CloudHubMode.ActivityMode;

        public CloudHubActivityMode(ILogService logService)
            : base(logService)
        {
        }

        /// <summary>
        /// Replaces only the button-page cache and repaints page one. It then re-fits floating
        /// activity items into the existing favorite cache. The Pages list and the page-turn count
        /// are left as they were.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IPageCloudHubCache pageOne, bool disableModeChange = false)
        {
            cloudHubService.Storage.PageOneCache = pageOne;

            // render
            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            UpdateFloatViewport(cloudHubService);
        }

        /// <summary>
        /// Stores all page caches, rebuilds both pages and repaints them. GoToPageMaxNumberOfPages
        /// is the page count divided into blocks of sixteen, rounded up. For example, 20 pages give
        /// ceil(1.25) = 2, 16 pages give 1 and an empty list gives 0.
        /// </summary>
        public override void UpdatePages(ICloudHubService cloudHubService, IList<IPageCloudHubCache> pages, IPageCloudHubCache pageOne, IPageCloudHubCache favoritePageCloudHubCache)
        {
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            // The `as` cast stores null when the passed cache is not an
            // IFavoritePageCloudHubCache.
            cloudHubService.Storage.FavoritePageCloudHubCache = favoritePageCloudHubCache as IFavoritePageCloudHubCache;

            // calculate how many times the scroller can be used to swap between pages.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int) Math.Ceiling(pages.Count/16.0);

            // render
            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            // The favorite page is built after page one because the float pass calls
            // PageOne.IsValidForActivity.
            cloudHubService.Storage.SetPage(new CloudHubActivityModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
            // Floating items are written into the favorite cache before page two is fully
            // repainted, so the repaint includes them.
            UpdateFloatViewport(cloudHubService);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        /// <summary>
        /// Sends just the one button's packet to each page whose Items contain the item. If both
        /// pages hold it, two packets go out.
        /// </summary>
        public override void UpdateButton(ICloudHubService cloudHubService, IDialPadItem item, bool isCallWellAffected = false)
        {
            if (cloudHubService.IsDeviceReady())
            {
                if (cloudHubService.Storage.PageOne != null && cloudHubService.Storage.PageOne.Items.Contains(item))
                {
                    SendPacket(cloudHubService, cloudHubService.Storage.PageOne.TargetScreen, cloudHubService.Storage.PageOne.GetButtonUsbPacket(cloudHubService, item));
                }

                // While the current mode is VolumeControl, page two is left untouched for
                // single-button updates.
                if (cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.VolumeControl && cloudHubService.Storage.PageTwo != null && cloudHubService.Storage.PageTwo.Items.Contains(item))
                {
                    SendPacket(cloudHubService, cloudHubService.Storage.PageTwo.TargetScreen, cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, item));
                }
            }
        }

        /// <summary>
        /// Full repaint of both pages, then the call-well navigators, LEDs and mic state.
        /// </summary>
        public override void RefreshAll(ICloudHubService cloudHubService)
        {
            // send actual button information
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);

            // The navigators are redrawn a second time only when TryUpdateCallWellNavigators
            // reports a change for the current call well.
            if (cloudHubService.Storage.TryUpdateCallWellNavigators(cloudHubService.Storage.GetCurrentCallWell()))
            {
                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }

            // force UpdateMicLeds()
            cloudHubService.Storage.Leds.Refresh();
            ToggleMic(cloudHubService);
        }

        /// <summary>
        /// Repaints both pages, passing only the given call type to RefreshPage.
        /// </summary>
        public override void UpdateDefaultDevice(ICloudHubService cloudHubService, CallType callType, AudioDeviceTarget defaultDevice)
        {
            RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, callType);
            RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, callType);
        }

        /// <summary>
        /// Rebuilds pages from caches already held in storage. Each page is built only if its cache
        /// is present.
        /// </summary>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            if (cloudHubService.Storage.PageOneCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
                RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }

            if (cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubActivityModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
                ICloudHubCallWell currentCallWell = cloudHubService.Storage.GetCurrentCallWell();

                // Ensure that the handset and headset states were not switched before a UXT connection was established.
                RepaintCurrentCallWell(
                    cloudHubService,
                    currentCallWell,
                    CloudHubCallWellSyncResult.Ui);

                // The float pass reads PageOne, so it and the page-two repaint run only when the
                // button page was built above.
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    UpdateFloatViewport(cloudHubService);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        /// <summary>
        /// Builds a call well from the item and stores it as current, then syncs the mic mute
        /// state. It then picks the active device. A non-blank call well releases any device
        /// preselect, closes an open dial pad and makes its own DeviceTarget current. A blank one,
        /// when nothing is preselected and no dial pad is open, falls back to the first non-blank
        /// stored call well, or to None if every stored call well is blank.
        /// </summary>
        public override void SetCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem)
        {
            var newCallWell = callWellItem.GenerateCloudHubCallWell(cloudHubService);

            // The selected item is copied over only when both the old and the new call well are
            // splittable conference call wells.
            if (cloudHubService.Storage.GetCurrentCallWell() is ICdtSplittableConferenceCloudHubCallWell currentSplittableConferenceCallWell)
            {
                if (newCallWell is ICdtSplittableConferenceCloudHubCallWell newSplittableConferenceCallWell)
                {
                    newSplittableConferenceCallWell.SyncSelectedItem(cloudHubService, currentSplittableConferenceCallWell);
                }
            }

            cloudHubService.Storage.SetCallWell(newCallWell);
            SetMicMuteState(cloudHubService, newCallWell);

            if (!newCallWell.IsBlank)
            {
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.Unknown)
                {
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                if (cloudHubService.IsDeviceReady() && cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.Unknown)
                {
                    cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                }

                SetCurrentCallWell(cloudHubService, newCallWell.DeviceTarget);
            }
            else if (cloudHubService.Storage.PreSelectedDevice == AudioDeviceTarget.Unknown &&
                     cloudHubService.Storage.DialPadDevice == AudioDeviceTarget.Unknown)
            {
                // For example, stored call wells [Blank, HandsetWell, HeadsetWell] yield
                // HandsetWell.
                var availableCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(c => !(c is BlankCloudHubCallWell));
                if (availableCallWell != null)
                {
                    SetCurrentCallWell(cloudHubService, availableCallWell.DeviceTarget);
                }
                else
                {
                    SetCurrentCallWell(cloudHubService, AudioDeviceTarget.None);
                }
            }

            // Runs on every path, including a blank call well with a preselect or dial pad active.
            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Acts only on a real change of the C2C flag. Storage is updated even while the device is
        /// not ready, but repaints of the C2C buttons are sent only when it is ready.
        /// </summary>
        public override void UpdatePbxIsRegistered(ICloudHubService cloudHubService, bool isRegistered)
        {
            if (cloudHubService.Storage.IsC2CRegistered != isRegistered)
            {
                cloudHubService.Storage.IsC2CRegistered = isRegistered;
                if (cloudHubService.IsDeviceReady())
                {
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.C2C);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.C2C);
                }
            }
        }

        /// <summary>
        /// Same pattern as the C2C update, for the CDT flag and Rdp buttons.
        /// </summary>
        public override void UpdateCdtIsRegistered(ICloudHubService cloudHubService, bool isRegistered)
        {
            if (cloudHubService.Storage.IsCdtRegistered != isRegistered)
            {
                cloudHubService.Storage.IsCdtRegistered = isRegistered;

                if (cloudHubService.IsDeviceReady())
                {
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.Rdp);
                    RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.Rdp);
                }
            }
        }

        /// <summary>
        /// Index 0, 1 and 2 map to the left, middle and right function keys, and any other index is
        /// ignored. Both press and release are forwarded, but a KPI entry is logged only on press.
        /// </summary>
        public override void PressFunctionButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            switch (index)
            {
                case 0:
                    cloudHubService.FunctionKeyService.LeftFunctionKey.PressButton(pressed);

                    if (pressed)
                    {
                        _logService.Kpi($"Left function key '{cloudHubService.FunctionKeyService.LeftFunctionKey.Label}' used on CloudHub.");
                    }

                    break;

                case 1:
                    cloudHubService.FunctionKeyService.MiddleFunctionKey.PressButton(pressed);

                    if (pressed)
                    {
                        _logService.Kpi($"Middle function key '{cloudHubService.FunctionKeyService.MiddleFunctionKey.Label}' used on CloudHub.");
                    }

                    break;

                case 2:
                    cloudHubService.FunctionKeyService.RightFunctionKey.PressButton(pressed);

                    if (pressed)
                    {
                        _logService.Kpi($"Right function key '{cloudHubService.FunctionKeyService.RightFunctionKey.Label}' used on CloudHub.");
                    }

                    break;
            }
        }

        /// <summary>
        /// Does nothing for a null page or a device that is not ready. Otherwise the header and
        /// navigators are handled before the page's packets are streamed to its TargetScreen.
        /// </summary>
        public override void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
        {
            if (page != null && cloudHubService.IsDeviceReady())
            {
                HandlePageHeaderAndNavigators(cloudHubService, page);
                foreach (var packet in page.GetAllUsbPackets(cloudHubService, targetCallTypes))
                {
                    SendPacket(cloudHubService, page.TargetScreen, packet);
                }
            }
        }

        /// <summary>
        /// Adding records the item once in AllActivityItems. If the item already floats on the
        /// favorite page, is not a definition item and page one no longer accepts it, the item is
        /// blanked out. After a successful removal every known item is offered the freed slot
        /// again. The removed item stays in AllActivityItems, but IsQualifiedForFloat fails for it,
        /// so it is not put back. Removing drops the item from AllActivityItems first, so the
        /// refill pass cannot restore it.
        /// </summary>
        public override FloatButtonChangeMode UpdateActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem item, bool isAdd)
        {
            // A repeated add of a known item is checked again without being added twice.
            if (isAdd)
            {
                if (!cloudHubService.Storage.AllActivityItems.Contains(item))
                {
                    cloudHubService.Storage.AllActivityItems.Add(item);
                }

                if (cloudHubService.Storage.FavoritePageCloudHubCache?.Items.Contains(item) == true &&
                    !cloudHubService.Storage.FavoritePageCloudHubCache.DefinitionItems.Contains(item) &&
                    !cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item))
                {
                    var tryRemoveActivityItemAnswer = TryRemoveActivityItem(cloudHubService, item);
                    if (tryRemoveActivityItemAnswer == FloatButtonChangeMode.ButtonScroll)
                    {
                        foreach (var one in cloudHubService.Storage.AllActivityItems)
                        {
                            TryAddActivityItem(cloudHubService, one);
                        }
                    }

                    return tryRemoveActivityItemAnswer;
                }
                else
                {
                    // Don't bother checking since we'll be overwriting what is
                    // there anyway
                    return TryAddActivityItem(cloudHubService, item);
                }
            }
            else
            {
                cloudHubService.Storage.AllActivityItems.Remove(item);
                var tryRemoveActivityItemAnswer = TryRemoveActivityItem(cloudHubService, item);
                if (tryRemoveActivityItemAnswer == FloatButtonChangeMode.ButtonScroll)
                {
                    foreach (var one in cloudHubService.Storage.AllActivityItems)
                    {
                        TryAddActivityItem(cloudHubService, one);
                    }
                }

                return tryRemoveActivityItemAnswer;
            }
        }

        /// <summary>
        /// Repaints only the current call well, and only when the device is ready. The Ui and
        /// Downstream flags are checked independently, so a result carrying both updates the
        /// navigators and sends the call-well packet.
        /// </summary>
        public override void RepaintCurrentCallWell(ICloudHubService cloudHubService, ICloudHubCallWell callWellItem, CloudHubCallWellSyncResult syncResult)
        {
            if (cloudHubService.IsDeviceReady() && callWellItem == cloudHubService.Storage.GetCurrentCallWell())
            {
                if (syncResult.HasFlag(CloudHubCallWellSyncResult.Ui))
                {
                    cloudHubService.Storage.TryUpdateCallWellNavigators(callWellItem);
                    HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
                }

                if (syncResult.HasFlag(CloudHubCallWellSyncResult.Downstream))
                {
                    var setCallWellUsbPacket = callWellItem.ToCloudHubPacket(
                        cloudHubService,
                        8);

                    SendPacket(cloudHubService, VirtualDevice.ButtonDisplay, setCallWellUsbPacket);
                }
            }
        }

        /// <summary>
        /// A volume packet is sent only when the current call well matches the item and the device
        /// is ready.
        /// </summary>
        public override void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume)
        {
            if (cloudHubService.Storage.GetCurrentCallWell()?.IsMatched(item) == true && cloudHubService.IsDeviceReady())
            {
                var volumeUsbUpdatePacket = cloudHubService.Storage.GetCurrentCallWell().TryGetVolumePacketOnVolumeChanged(cloudHubService, volume, 8);
                SendPacket(cloudHubService, VirtualDevice.ButtonDisplay, volumeUsbUpdatePacket);
            }
        }

        /// <summary>
        /// Finds the stored call well matching the item. When none matches, the null result makes
        /// the other overload do nothing.
        /// </summary>
        public override void UpdateCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem)
        {
            var matchedCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(i => i.IsMatched(callWellItem));

            UpdateCallWell(cloudHubService, matchedCallWell);
        }

        /// <summary>
        /// The current call well is synced, the LEDs refreshed and the call well repainted
        /// according to the returned sync flags. A matched call well that is not current only
        /// refreshes the LEDs, and null changes nothing.
        /// </summary>
        public override void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell matchedCallWell)
        {
            if (matchedCallWell != null && cloudHubService.Storage.GetCurrentCallWell() == matchedCallWell)
            {
                var syncResult = matchedCallWell.Sync(cloudHubService);

                // force UpdateMicLeds()
                cloudHubService.Storage.Leds.RefreshIfSynced();
                RepaintCurrentCallWell(cloudHubService, matchedCallWell, syncResult);
            }
            else if (matchedCallWell != null)
            {
                cloudHubService.Storage.Leds.RefreshIfSynced();
            }
        }

        /// <summary>
        /// When the current call well targets the given device, its navigators and call-well packet
        /// are refreshed and page two's header is redrawn. The LED refresh runs in every case.
        /// </summary>
        public override void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget)
        {
            var calLWell = cloudHubService.Storage.GetCurrentCallWell();
            if (calLWell != null && calLWell.DeviceTarget == audioDeviceTarget)
            {
                cloudHubService.Storage.TryUpdateCallWellNavigators(calLWell);
                var setCallWellUsbPacket = calLWell.ToCloudHubPacket(
                    cloudHubService,
                    8);

                SendPacket(cloudHubService, VirtualDevice.ButtonDisplay, setCallWellUsbPacket);
                HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }

            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Two passes over the favorite cache. The first blanks out floating items that page one no
        /// longer accepts. The second offers every known activity item the resulting blank slots.
        /// Items that are not IActivityDialPadItem become null through the cast and are skipped by
        /// TryRemoveActivityItem.
        /// </summary>
        public override void UpdateFloatViewport(ICloudHubService cloudHubService)
        {
            // Remove any items that are invalid for activity for some reason
            foreach (var item in cloudHubService.Storage.FavoritePageCloudHubCache.Items.ToList())
            {
                if (!cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item))
                {
                    TryRemoveActivityItem(cloudHubService, item as IActivityDialPadItem);
                }
            }

            // Now check to see if can we fit any other activity items
            foreach (var activityItem in cloudHubService.Storage.AllActivityItems)
            {
                TryAddActivityItem(cloudHubService, activityItem);
            }
        }

        public override void UpdateNavigators(ICloudHubService cloudHubService)
        {
            HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        /// <summary>
        /// Sets the history badge on the left page-two navigator before the base class handles the
        /// page. For example, 0 unseen calls gives an empty badge, 42 gives "42" and 150 gives
        /// "99+".
        /// </summary>
        protected override void HandlePageHeaderAndNavigators(ICloudHubService cloudHubService, ICloudHubPage page)
        {
            if (cloudHubService.Storage.PageTwoNavigators?.Left is CloudHubHistoryNavigator history)
            {
                if (cloudHubService.Storage.UnseenCallHistoryCount > 0)
                {
                    if (cloudHubService.Storage.UnseenCallHistoryCount < 100)
                    {
                        history.Badge = $"{cloudHubService.Storage.UnseenCallHistoryCount}";
                    }
                    else
                    {
                        history.Badge = "99+";
                    }
                }
                else
                {
                    history.Badge = string.Empty;
                }
            }

            base.HandlePageHeaderAndNavigators(cloudHubService, page);
        }

        /// <summary>
        /// Returns None at startup, before page one exists.
        /// </summary>
        private FloatButtonChangeMode TryAddActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem activityItem)
        {
            // happens on startup
            if (cloudHubService.Storage.PageOne == null)
            {
                return FloatButtonChangeMode.None;
            }

            // An item qualifies only if it is not already on the favorite page, both pages accept
            // it and the mode is not VolumeControl. Text is returned for a qualifying item even
            // when no blank slot was free and nothing was written.
            if (cloudHubService.Storage.FavoritePageCloudHubCache?.Items.Contains(activityItem) != true &&
                IsQualifiedForFloat(cloudHubService, activityItem) &&
                cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.VolumeControl)
            {
                // -1 means the favorite cache has no blank slot left.
                var nextAvailablePosition = FindNextAvailablePosition(cloudHubService);

                if (nextAvailablePosition != -1)
                {
                    cloudHubService.Storage.FavoritePageCloudHubCache.Items[nextAvailablePosition] = activityItem;
                    SendPacket(
                        cloudHubService,
                        VirtualDevice.ButtonDisplay,
                        cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, activityItem));
                }

                return FloatButtonChangeMode.Text;
            }

            return FloatButtonChangeMode.None;
        }

        /// <summary>
        /// Index is null when there is no favorite cache and -1 when the item is absent. Definition
        /// items, forced activities, the blank item and null are never removed. On removal the slot
        /// becomes blank and only that slot's packet is sent, addressed by index.
        /// </summary>
        private FloatButtonChangeMode TryRemoveActivityItem(ICloudHubService cloudHubService, IActivityDialPadItem activityItem)
        {
            var index = cloudHubService.Storage.FavoritePageCloudHubCache?.Items.IndexOf(activityItem);
            if (index.HasValue && index != -1 && activityItem != null &&
                !cloudHubService.Storage.FavoritePageCloudHubCache.DefinitionItems.Contains(activityItem) &&
                !cloudHubService.Storage.ForcedActivities.Contains(activityItem) &&
                activityItem != BlankDialPadItem.Instance)
            {
                cloudHubService.Storage.FavoritePageCloudHubCache.Items[index.Value] = BlankDialPadItem.Instance;
                SendPacket(
                    cloudHubService,
                    VirtualDevice.ButtonDisplay,
                    cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, index.Value));

                return FloatButtonChangeMode.ButtonScroll;
            }

            return FloatButtonChangeMode.None;
        }

        /// <summary>
        /// Both pages must accept the item for it to float.
        /// </summary>
        private bool IsQualifiedForFloat(ICloudHubService cloudHubService, IDialPadItem item)
        {
            return cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item) &&
                   cloudHubService.Storage.PageTwo.IsValidForActivity(cloudHubService, item);
        }

        /// <summary>
        /// First blank slot, or -1 when there is none. For example, Items [A, Blank, B, Blank] give
        /// 1.
        /// </summary>
        private int FindNextAvailablePosition(ICloudHubService cloudHubService)
        {
            return cloudHubService.Storage.FavoritePageCloudHubCache.Items.IndexOf(BlankDialPadItem.Instance);
        }
    }
}
