/*
 * Drives a CloudHub device in activity mode, where display one shows a button page built from the
 * page-one cache and display two shows a favorite page whose blank slots are filled with floating
 * activity items. Pages are rebuilt and stored through cloudHubService.Storage, then repainted by
 * sending USB packets per page or per button once the device reports ready. Activity items are
 * tracked in Storage.AllActivityItems; whenever one is removed from the favorite page, the whole
 * list is offered again so freed slots are refilled. Call well changes keep the current call well,
 * its navigators, the display-two call well packet and the LEDs in step.
 */
namespace C9CloudHub.Modes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using C9CloudHub.Contracts;
    using C9CloudHub.Contracts.Elements;
    using C9CloudHub.Contracts.Elements.CallWells;
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Modes;
    using C9CloudHub.Contracts.Services;
    using C9CloudHub.Elements.CallWells;
    using C9CloudHub.Elements.Page;
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrameNix.Common.CallWell;
    using DrameNix.Common.DialPadState;

    /// <summary>
    /// Mode implementation selected through the mode factory; all device state lives in
    /// cloudHubService.Storage, so instances hold no page data of their own.
    /// </summary>
    public class CloudHubActivityMode : CloudHubModeBase
    {
        #region Public Properties

        public override C9CloudHub.Contracts.Modes.CloudHubMode Mode => C9CloudHub.Contracts.Modes.CloudHubMode.Activity;

        #endregion

        #region Constructors and Destructors

        public CloudHubActivityMode(C9Logging.Contracts.ILogService logService) : base(logService)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Rebuilds only page one; floating items are then revalidated against the new button page.
        /// FavoritePageCloudHubCache must already be set, because UpdateFloatViewport reads its
        /// Items directly.
        /// </summary>
        public override void UpdatePages(
            ICloudHubService cloudHubService,
            IPageCloudHubCache pageOne,
            bool disableModeChange = false)
        {
            cloudHubService.Storage.PageOneCache = pageOne;
            // The cache is stored first so the new button page and later calls to PageOne both
            // work from the same cache.
            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            // Runs after PageOne is replaced, since float validity is judged by
            // PageOne.IsValidForActivity.
            this.UpdateFloatViewport(cloudHubService);
        }

        public override void UpdatePages(
            ICloudHubService cloudHubService,
            IList<IPageCloudHubCache> pages,
            IPageCloudHubCache pageOne,
            IPageCloudHubCache favoritePageCloudHubCache)
        {
            // Replaces all page caches at once; the favorite cache argument must be an
            // IFavoritePageCloudHubCache or the cast throws.
            cloudHubService.Storage.Pages = pages;
            cloudHubService.Storage.PageOneCache = pageOne;
            cloudHubService.Storage.FavoritePageCloudHubCache = (IFavoritePageCloudHubCache)favoritePageCloudHubCache;
            // Sixteen entries per go-to page, rounded up: 33 pages gives ceil(2.0625) = 3, 16
            // gives 1, and an empty list gives 0.
            cloudHubService.Storage.GoToPageMaxNumberOfPages = (int)Math.Ceiling(pages.Count / 16d);

            cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);

            cloudHubService.Storage.SetPage(
                new CloudHubActivityModeFavoritePage(cloudHubService.Storage.FavoritePageCloudHubCache));
            // Floating items are placed before page two is refreshed, so the full repaint already
            // shows them.
            this.UpdateFloatViewport(cloudHubService);
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        /// <summary>
        /// Repaints one button on whichever page holds it; nothing is sent while the device isn't
        /// ready.
        /// </summary>
        public override void UpdateButton(
            ICloudHubService cloudHubService,
            IDialPadItem item,
            bool isCallWellAffected = false)
        {
            if (cloudHubService.IsDeviceReady())
            {
                if (cloudHubService.Storage.PageOne != null
                    && cloudHubService.Storage.PageOne.Items.Contains(item))
                {
                    this.SendPacket(
                        cloudHubService,
                        cloudHubService.Storage.PageOne.TargetScreen,
                        cloudHubService.Storage.PageOne.GetButtonUsbPacket(cloudHubService, item));
                }

                // Page two is skipped in Menu mode, so the favorite page isn't painted while the
                // menu occupies the screen.
                if (cloudHubService.ModeFactory.CurrentMode.Mode != C9CloudHub.Contracts.Modes.CloudHubMode.Menu &&
                    cloudHubService.Storage.PageTwo != null
                    && cloudHubService.Storage.PageTwo.Items.Contains(item))
                {
                    this.SendPacket(
                        cloudHubService,
                        cloudHubService.Storage.PageTwo.TargetScreen,
                        cloudHubService.Storage.PageTwo.GetButtonUsbPacket(cloudHubService, item));
                }
            }
        }

        /// <summary>
        /// Full repaint of both pages, then navigators, LEDs and mic state.
        /// </summary>
        public override void RefreshAll(ICloudHubService cloudHubService)
        {
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
            if (cloudHubService.Storage.TryUpdateCallWellNavigators(cloudHubService.Storage.GetCurrentCallWell()))
            {
                // The navigator header is repainted only when TryUpdateCallWellNavigators reports
                // that the navigators for the current call well changed.
                this.HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }

            cloudHubService.Storage.Leds.Refresh();
            this.ToggleMic(cloudHubService);
        }

        /// <summary>
        /// Both pages are refreshed, with only buttons of the given call type repainted; the
        /// defaultDevice argument isn't read here.
        /// </summary>
        public override void UpdateDefaultDevice(
            ICloudHubService cloudHubService,
            CallType callType,
            AudioDeviceTarget defaultDevice)
        {
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, callType);
            this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, callType);
        }

        /// <summary>
        /// Rebuilds pages from whatever caches Storage already holds, so reloading the mode needs
        /// no fresh page data.
        /// </summary>
        public override void OnLoaded(ICloudHubService cloudHubService)
        {
            if (cloudHubService.Storage.PageOneCache != null)
            {
                cloudHubService.Storage.SetPage(new CloudHubActivityModeButtonPage(cloudHubService.Storage.PageOneCache));
                this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne);
            }

            if (cloudHubService.Storage.FavoritePageCloudHubCache != null)
            {
                // Set Favorite page
                cloudHubService.Storage.SetPage(
                    new CloudHubActivityModeFavoritePage(
                        cloudHubService.Storage.FavoritePageCloudHubCache));

                ICloudHubCallWell selectedCloudHubCallWell = cloudHubService.Storage.GetCurrentCallWell();
                // Forces the navigators of the current call well onto the new favorite page;
                // RepaintCurrentCallWell acts only while the device is ready.
                this.RepaintCurrentCallWell(cloudHubService, selectedCloudHubCallWell, CloudHubCallWellSyncResult.RefreshNavigators);

                // UpdateFloatViewport uses PageOne, so floating items and the page-two repaint
                // wait until a button page could be built.
                if (cloudHubService.Storage.PageOneCache != null)
                {
                    this.UpdateFloatViewport(cloudHubService);
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo);
                }
            }
        }

        /// <summary>
        /// Turns a call well item into a CloudHub call well, stores it and picks which device
        /// target becomes the current call well.
        /// </summary>
        public override void SetCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem)
        {
            //Check if the current call well is a CDT split call. If yes, sync the selected item
            ICloudHubCallWell callWell = cloudHubService.CloudHubCacheGenerator.GenerateCloudHubCallWell(
                cloudHubService,
                this._logService,
                callWellItem);

            ICdtSplittableConferenceCloudHubCallWell currentCdtCallWell =
                cloudHubService.Storage.GetCurrentCallWell() as ICdtSplittableConferenceCloudHubCallWell;

            // The selection is copied from the current CDT call well onto the new one before
            // SetCallWell replaces it; if the new well isn't CDT-splittable, nothing is synced.
            if (currentCdtCallWell != null)
            {
                ICdtSplittableConferenceCloudHubCallWell cloudHubCallWell =
                    callWell as ICdtSplittableConferenceCloudHubCallWell;

                cloudHubCallWell?.SyncSelectedItem(cloudHubService, currentCdtCallWell);
            }

            cloudHubService.Storage.SetCallWell(callWell);
            // Mic mute state follows the newly stored call well whether or not it is blank.
            this.SetMicMuteState(cloudHubService, callWell);
            //If the cloudhub call well is not blank stop device preselect
            if (!callWell.IsBlank)
            {
                //If device preselect is active while incoming call is popped stop device preselect
                if (cloudHubService.Storage.PreSelectedDevice != AudioDeviceTarget.None)
                {
                    // An active device preselect is released when a non-blank call well arrives.
                    cloudHubService.AudioDeviceManager.ReleaseDevicePreselect();
                }

                if (cloudHubService.IsDeviceReady())
                {
                    if (cloudHubService.Storage.DialPadDevice != AudioDeviceTarget.None)
                    {
                        // An open dial pad is closed only if the device is ready to take the
                        // command.
                        cloudHubService.ButtonStore.CloseDialPadCommand.Execute(null);
                    }
                }

                //Set the current call well only if it isn't blank
                this.SetCurrentCallWell(cloudHubService, callWell.DeviceTarget);
            }
            else
            {
                //Check if device preselect is active
                if (cloudHubService.Storage.PreSelectedDevice == AudioDeviceTarget.None
                    && cloudHubService.Storage.DialPadDevice == AudioDeviceTarget.None)
                {
                    // For a blank call well with no preselect and no dial pad, focus moves to the
                    // first non-blank call well in storage order, or to AudioDeviceTarget.Default
                    // when every call well is blank.
                    ICloudHubCallWell nonBlankCallWell =
                        cloudHubService.Storage.GetCallWells()
                            .FirstOrDefault(c => !(c is BlankCloudHubCallWell));

                    if (nonBlankCallWell != null)
                    {
                        this.SetCurrentCallWell(cloudHubService, nonBlankCallWell.DeviceTarget);
                    }
                    else
                    {
                        this.SetCurrentCallWell(cloudHubService, AudioDeviceTarget.Default);
                    }
                }
            }

            // LEDs are refreshed at the end, after the current call well has been chosen.
            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Acts only on a real change, so repeated reports of the same registration state send no
        /// packets.
        /// </summary>
        public override void UpdatePbxIsRegistered(ICloudHubService cloudHubService, bool isRegistered)
        {
            if (cloudHubService.Storage.IsC2CRegistered != isRegistered)
            {
                cloudHubService.Storage.IsC2CRegistered = isRegistered;

                if (cloudHubService.IsDeviceReady())
                {
                    // Only Pbx-type buttons are repainted; other call types are unaffected by this
                    // registration.
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.Pbx);
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.Pbx);
                }
            }
        }

        /// <summary>
        /// Same change-only rule as for PBX registration, limited to CloudDialTone buttons.
        /// </summary>
        public override void UpdateCdtIsRegistered(ICloudHubService cloudHubService, bool isRegistered)
        {
            if (cloudHubService.Storage.IsCdtRegistered != isRegistered)
            {
                cloudHubService.Storage.IsCdtRegistered = isRegistered;

                if (cloudHubService.IsDeviceReady())
                {
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageOne, CallType.CloudDialTone);
                    this.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, CallType.CloudDialTone);
                }
            }
        }

        /// <summary>
        /// Maps hardware function button indexes 0, 1 and 2 to the left, middle and right function
        /// keys; any other index is ignored.
        /// </summary>
        public override void PressFunctionButton(ICloudHubService cloudHubService, uint index, bool pressed)
        {
            switch (index)
            {
                case 0:
                    cloudHubService.FunctionKeyService.LeftFunctionKey.PressButton(pressed, true);
                    if (pressed)
                    {
                        // A KPI entry is logged on press only, not on release, so each use counts
                        // once.
                        this._logService.Kpi(
                            $"Left function key '{cloudHubService.FunctionKeyService.LeftFunctionKey.Label}' used on CloudHub.");
                    }

                    break;
                case 1:
                    cloudHubService.FunctionKeyService.MiddleFunctionKey.PressButton(pressed, true);
                    if (pressed)
                    {
                        this._logService.Kpi(
                            $"Middle function key '{cloudHubService.FunctionKeyService.MiddleFunctionKey.Label}' used on CloudHub.");
                    }

                    break;
                case 2:
                    cloudHubService.FunctionKeyService.RightFunctionKey.PressButton(pressed, true);
                    if (pressed)
                    {
                        this._logService.Kpi(
                            $"Right function key '{cloudHubService.FunctionKeyService.RightFunctionKey.Label}' used on CloudHub.");
                    }

                    break;
            }
        }

        /// <summary>
        /// Header and navigators are painted before the button packets; a null page or a device
        /// that isn't ready sends nothing.
        /// </summary>
        public override void RefreshPage(ICloudHubService cloudHubService, ICloudHubPage page, params CallType[] targetCallTypes)
        {
            if (page != null && cloudHubService.IsDeviceReady())
            {
                this.HandlePageHeaderAndNavigators(cloudHubService, page);

                foreach (var packet in page.GetAllUsbPackets(cloudHubService, targetCallTypes))
                {
                    this.SendPacket(
                        cloudHubService,
                        page.TargetScreen,
                        packet);
                }
            }
        }

        /// <summary>
        /// Keeps AllActivityItems and the floating slots on the favorite page in step and reports
        /// whether a slot was filled or freed. Adding an item already known, or removing one not in
        /// the list, returns None and changes nothing.
        /// </summary>
        public override FloatButtonChangeMode UpdateActivityItem(
            ICloudHubService cloudHubService,
            IActivityDialPadItem item,
            bool isAdd)
        {
            // Check if the item is not in AllActivityItems(is new activity item)
            if (isAdd && !cloudHubService.Storage.AllActivityItems.Contains(item))
            {
                cloudHubService.Storage.AllActivityItems.Add(item);
                // A new item that already sits on the favorite page as a non-definition entry but
                // is no longer valid on page one is taken off the favorite page instead of being
                // added.
                if (cloudHubService.Storage?.FavoritePageCloudHubCache?.Items != null &&
                    cloudHubService.Storage.FavoritePageCloudHubCache.Items.Contains(item) &&
                    !cloudHubService.Storage.FavoritePageCloudHubCache.DefinitionItems.Contains(item) &&
                    !cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item))
                {
                    var result = this.TryRemoveActivityItem(cloudHubService, item);
                    if (result == FloatButtonChangeMode.Remove)
                    {
                        // The freed slot is offered to every tracked activity item in list order;
                        // the removed item doesn't qualify again because IsQualifiedForFloat also
                        // checks PageOne.IsValidForActivity.
                        foreach (IActivityDialPadItem activityItem in cloudHubService.Storage.AllActivityItems)
                        {
                            _ = this.TryAddActivityItem(cloudHubService, activityItem);
                        }
                    }

                    return result;
                }

                return this.TryAddActivityItem(cloudHubService, item);
            }
            else if (!isAdd && cloudHubService.Storage.AllActivityItems.Contains(item))
            {
                // The item leaves the tracked list before its slot is cleared, so the refill loop
                // below can't put it back.
                cloudHubService.Storage.AllActivityItems.Remove(item);

                var result = this.TryRemoveActivityItem(cloudHubService, item);
                if (result == FloatButtonChangeMode.Remove)
                {
                    foreach (IActivityDialPadItem activityItem in cloudHubService.Storage.AllActivityItems)
                    {
                        _ = this.TryAddActivityItem(cloudHubService, activityItem);
                    }
                }

                return result;
            }
            else
            {
                return FloatButtonChangeMode.None;
            }
        }

        /// <summary>
        /// Acts only when the given call well is the current one; the sync flags decide whether
        /// navigators, the call well packet, or both are repainted.
        /// </summary>
        public override void RepaintCurrentCallWell(
            ICloudHubService cloudHubService,
            ICloudHubCallWell callWellItem,
            CloudHubCallWellSyncResult syncResult)
        {
            if (cloudHubService.IsDeviceReady() && callWellItem == cloudHubService.Storage.GetCurrentCallWell())
            {
                if (syncResult.HasFlag(CloudHubCallWellSyncResult.RefreshNavigators))
                {
                    cloudHubService.Storage.TryUpdateCallWellNavigators(callWellItem);
                    this.HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
                }

                if (syncResult.HasFlag(CloudHubCallWellSyncResult.RefreshUi))
                {
                    // The call well packet always goes to DisplayTwo, the screen of the favorite
                    // page.
                    object packet = callWellItem.ToCloudHubPacket(cloudHubService, 8);
                    this.SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
                }
            }
        }

        /// <summary>
        /// Sends a volume packet only when the current call well matches the item; `== true` treats
        /// a missing current call well as no match.
        /// </summary>
        public override void UpdateCallWellVolume(ICloudHubService cloudHubService, IDialPadItem item, int volume)
        {
            if (cloudHubService.Storage.GetCurrentCallWell()?.IsMatched(item) == true &&
                cloudHubService.IsDeviceReady())
            {
                object packet = cloudHubService.Storage.GetCurrentCallWell().TryGetVolumePacketOnVolumeChanged(cloudHubService, volume, 8);
                this.SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
            }
        }

        /// <summary>
        /// Finds the first stored call well matching the item; a null result is passed on and
        /// handled by the overload.
        /// </summary>
        public override void UpdateCallWell(ICloudHubService cloudHubService, ICallWellItem callWellItem)
        {
            ICloudHubCallWell matchedCallWell = cloudHubService.Storage.GetCallWells().FirstOrDefault(
                i => i.IsMatched(callWellItem));

            this.UpdateCallWell(cloudHubService, matchedCallWell);
        }

        /// <summary>
        /// Only the current call well is synced and repainted; any other matched call well only
        /// triggers an LED refresh, and a null match does nothing.
        /// </summary>
        public override void UpdateCallWell(ICloudHubService cloudHubService, ICloudHubCallWell matchedCallWell)
        {
            if (matchedCallWell != null && cloudHubService.Storage.GetCurrentCallWell() == matchedCallWell)
            {
                CloudHubCallWellSyncResult syncResult = matchedCallWell.Sync(cloudHubService);
                cloudHubService.Storage.Leds.RefreshIfSynced();
                // The sync result from the step above picks which parts RepaintCurrentCallWell
                // redraws.
                this.RepaintCurrentCallWell(cloudHubService, matchedCallWell, syncResult);
            }
            else if (matchedCallWell != null)
            {
                cloudHubService.Storage.Leds.RefreshIfSynced();
            }
        }

        /// <summary>
        /// Repaints the call well and navigators only when the changed device is the one the
        /// current call well targets; LEDs are refreshed in every case.
        /// </summary>
        public override void UpdateDeviceUsability(ICloudHubService cloudHubService, AudioDeviceTarget audioDeviceTarget)
        {
            ICloudHubCallWell cloudHubCallWell = cloudHubService.Storage.GetCurrentCallWell();

            if (cloudHubCallWell != null && cloudHubCallWell.DeviceTarget == audioDeviceTarget)
            {
                cloudHubService.Storage.TryUpdateCallWellNavigators(cloudHubCallWell);

                object packet = cloudHubCallWell.ToCloudHubPacket(cloudHubService, 8);
                this.SendPacket(cloudHubService, VirtualDevice.DisplayTwo, packet);
                this.HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
            }

            cloudHubService.Storage.Leds.RefreshIfSynced();
        }

        /// <summary>
        /// Revalidates every favorite-page entry against page one, then refills blank slots from
        /// AllActivityItems in order.
        /// </summary>
        public override void UpdateFloatViewport(ICloudHubService cloudHubService)
        {
            // Works on a copy because TryRemoveActivityItem writes blank entries into Items while
            // the loop runs.
            foreach (IDialPadItem item in cloudHubService.Storage.FavoritePageCloudHubCache.Items.ToList())
            {
                if (!cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item))
                {
                    // Entries that aren't activity items become null here, and
                    // TryRemoveActivityItem returns None for null, so definition and other entries
                    // stay put.
                    this.TryRemoveActivityItem(cloudHubService, item as IActivityDialPadItem);
                }
            }

            foreach (IActivityDialPadItem activityItem in cloudHubService.Storage.AllActivityItems)
            {
                _ = this.TryAddActivityItem(cloudHubService, activityItem);
            }
        }

        /// <summary>
        /// Repaints only the page-two header and navigators, without resending button packets.
        /// </summary>
        public override void UpdateNavigators(ICloudHubService cloudHubService)
        {
            this.HandlePageHeaderAndNavigators(cloudHubService, cloudHubService.Storage.PageTwo);
        }

        #endregion

        /// <summary>
        /// Updates the unseen-history badge on a left history navigator before the base paints the
        /// header and navigators.
        /// </summary>
        protected override void HandlePageHeaderAndNavigators(
            ICloudHubService cloudHubService,
            ICloudHubPage page)
        {
            if (cloudHubService.Storage.PageTwoNavigators?.Left is C9CloudHub.Navigators.CloudHubHistoryNavigator
                    historyNavigator)
            {
                // Badge rules: 0 or less shows nothing, 1 to 99 show the number (42 shows "42"),
                // and 100 or more show "99+" (150 shows "99+").
                if (cloudHubService.Storage.UnseenCallHistoryCount > 0)
                {
                    if (cloudHubService.Storage.UnseenCallHistoryCount < 100)
                    {
                        historyNavigator.Badge = $"{cloudHubService.Storage.UnseenCallHistoryCount}";
                    }
                    else
                    {
                        historyNavigator.Badge = "99+";
                    }
                }
                else
                {
                    historyNavigator.Badge = string.Empty;
                }
            }

            base.HandlePageHeaderAndNavigators(cloudHubService, page);
        }

        #region Methods

        /// <summary>
        /// Places an activity item in the first blank favorite slot and repaints that button on
        /// display two.
        /// </summary>
        private FloatButtonChangeMode TryAddActivityItem(
            ICloudHubService cloudHubService,
            IActivityDialPadItem activityItem)
        {
            // Without a button page there is nothing to judge validity against, so no change is
            // made.
            if (cloudHubService.Storage.PageOne == null)
            {
                return FloatButtonChangeMode.None;
            }

            // The item must not already be on the favorite page, must be valid on both pages, and
            // the mode must not be Menu.
            if (!cloudHubService.Storage.FavoritePageCloudHubCache.Items.Contains(activityItem) &&
                this.IsQualifiedForFloat(cloudHubService, activityItem) &&
                cloudHubService.ModeFactory.CurrentMode.Mode != C9CloudHub.Contracts.Modes.CloudHubMode.Menu)
            {
                int nextAvailablePosition = this.FindNextAvailablePosition(cloudHubService);

                if (nextAvailablePosition != -1)
                {
                    cloudHubService.Storage.FavoritePageCloudHubCache.Items[nextAvailablePosition] =
                        activityItem;

                    this.SendPacket(
                        cloudHubService,
                        VirtualDevice.DisplayTwo,
                        cloudHubService.Storage.PageTwo.GetButtonUsbPacket(
                            cloudHubService,
                            activityItem));
                }

                // Add is returned once the checks pass, even when FindNextAvailablePosition
                // returned -1 and no slot was written or packet sent.
                return FloatButtonChangeMode.Add;
            }

            return FloatButtonChangeMode.None;
        }

        /// <summary>
        /// Clears the item's slot on the favorite page to the blank item and repaints that slot by
        /// index.
        /// </summary>
        private FloatButtonChangeMode TryRemoveActivityItem(
            ICloudHubService cloudHubService,
            IActivityDialPadItem activityItem)
        {
            // The index is null when there is no favorite cache and -1 when the item isn't on the
            // page; both make the removal return None.
            int? index = cloudHubService.Storage.FavoritePageCloudHubCache?.Items.IndexOf(activityItem);
            if (index.HasValue &&
                index.GetValueOrDefault() != -1 &&
                activityItem != null &&
                !cloudHubService.Storage.FavoritePageCloudHubCache.DefinitionItems
                    .Contains(activityItem) &&
                activityItem != BlankDialPadItem.Instance)
            {
                // Definition items and the blank item itself are never cleared, so fixed favorites
                // keep their slots.
                cloudHubService.Storage.FavoritePageCloudHubCache.Items[index.Value] = BlankDialPadItem.Instance;
                this.SendPacket(
                    cloudHubService,
                    VirtualDevice.DisplayTwo,
                    cloudHubService.Storage.PageTwo.GetButtonUsbPacket(
                        cloudHubService,
                        index.Value));

                return FloatButtonChangeMode.Remove;
            }

            return FloatButtonChangeMode.None;
        }

        /// <summary>
        /// An item floats only if both the button page and the favorite page accept it for
        /// activity.
        /// </summary>
        private bool IsQualifiedForFloat(
            ICloudHubService cloudHubService,
            IDialPadItem item)
        {
            return cloudHubService.Storage.PageOne.IsValidForActivity(cloudHubService, item) &&
                   cloudHubService.Storage.PageTwo.IsValidForActivity(cloudHubService, item);
        }

        /// <summary>
        /// Returns the lowest-index blank slot, or -1 when the favorite page has none.
        /// </summary>
        private int FindNextAvailablePosition(ICloudHubService cloudHubService)
        {
            return cloudHubService.Storage.FavoritePageCloudHubCache.Items.IndexOf(BlankDialPadItem.Instance);
        }

        #endregion
    }
}
