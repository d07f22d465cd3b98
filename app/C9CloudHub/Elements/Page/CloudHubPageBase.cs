/*
 * Base for a screen page: it holds the page's rows and items and produces USB packets for the
 * whole page, a single row, a single button or the page header. Packet requests are handed to the
 * rows, found by row index, by item membership or by list index, so a derived class must set Rows
 * before any of these methods runs. ToCloudHubPacket builds the header packet from the title and
 * from the left, middle and right navigators kept in the service storage. It adds badge text and
 * colours for navigators that carry a badge.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements.Page
{
    public abstract class CloudHubPageBase : ICloudHubPage
    {
        public abstract Boolean Sync(ICloudHubService cloudHubService);

        public IPageCloudHubCache PageCache { get; protected set; }

        public abstract PageMode PageMode { get; }
        
        public IEnumerable<IDialPadItem> Items { get; protected set; }

        public IEnumerable<ICloudHubPageRow> Rows { get; protected set; }

        public abstract VirtualDevice TargetScreen { get; }

        public String Title { get; set; }

        public abstract Int32 MaxItemsToDisplay { get; }

        /// <summary>
        /// Concatenates every row's packets in row order, and an empty targetCallTypes array sends
        /// all of them. The result is lazy, so rows read their items when it is enumerated, not
        /// when this method is called.
        /// </summary>
        public IEnumerable<Object> GetAllUsbPackets(ICloudHubService cloudHubService, params CallType[] targetCallTypes)
        {
            return Rows.SelectMany(r => r.GenerateUsbPackets(cloudHubService, targetCallTypes));
        }

        public IEnumerable<Object> GetRowUsbPackets(ICloudHubService cloudHubService, Int32 rowIndex)
        {
            // First throws InvalidOperationException when no row has this index. The empty
            // call-type array turns off filtering, so the row sends both of its buttons.
            return Rows.First(r => r.RowIndex == rowIndex).GenerateUsbPackets(cloudHubService, Array.Empty<CallType>());
        }

        /// <summary>
        /// Each row contributes two remove packets, one for each of its button positions.
        /// </summary>
        public IEnumerable<RemoveButtonPacket> GetClearPagePackets(Int32 pageNumber)
        {
            return Rows.SelectMany(r => r.GenerateClearPackets(pageNumber));
        }

        public Object GetButtonUsbPacket(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // The request goes to the first row whose current left or right item is this item. If
            // no row holds it, First throws InvalidOperationException.
            var row = Rows.First(r => r.IsItemInRow(cloudHubService, item));
            return row.GenerateButtonUsbPacket(cloudHubService, item);
        }

        public Object GetButtonUsbPacket(ICloudHubService cloudHubService, Int32 buttonIndex)
        {
            // buttonIndex is matched as a list index, the way each row computes it, not as the
            // device position of the button.
            var row = Rows.First(r => r.IsIndexInRow(cloudHubService, buttonIndex));
            return row.GenerateUsbPacketAtIndex(cloudHubService, buttonIndex);
        }
        
        public abstract IDialPadItem GetItemAtIndex(Int32 index);
        
        public abstract void ButtonPressed(ICloudHubService cloudHubService, Int32 index, Boolean pressed);
        
        public abstract Boolean IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item);

        public PageUsbPacket ToCloudHubPacket(ICloudHubService cloudHubService)
        {
            var p = new PageUsbPacket
            {
                Header = 0x00,
                PageNumber = 0x01,
                InfoIcon = 0x00,
                InfoText = new Byte[4],
                TextColor = CloudHubSettings.Colors[Color.WHITE],
                BackgroundColor = CloudHubSettings.Colors[Color.PureBlack],
                ContextTextColor = CloudHubSettings.Colors[Color.WHITE]
            };
            
            // The header starts at zero, so the commit bit is the only bit set.
            p.Header |= UsbPacketBytes.CommitBit;
            
            p.Title = Title.GetBytes(Constants.PAGE_TITLE_MAX_CHARS, true);
            // A DisplayTwo page takes its labels from PageOneNavigators, and any other screen
            // takes them from PageTwoNavigators. If the storage, the navigator set or the
            // navigator is null, the label falls back to empty-string bytes.
            p.Left = (TargetScreen == VirtualDevice.DisplayTwo
                    ? cloudHubService.Storage?.PageOneNavigators?.Left?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)
                    : cloudHubService.Storage?.PageTwoNavigators?.Left?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)) ?? String.Empty.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true);
            
            p.Middle = (TargetScreen == VirtualDevice.DisplayTwo
                    ? cloudHubService.Storage?.PageOneNavigators?.Middle?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)
                    : cloudHubService.Storage?.PageTwoNavigators?.Middle?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)) ?? String.Empty.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true);
            
            p.Right = (TargetScreen == VirtualDevice.DisplayTwo
                    ? cloudHubService.Storage?.PageOneNavigators?.Right?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)
                    : cloudHubService.Storage?.PageTwoNavigators?.Right?.Label.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true)) ?? String.Empty.GetBytes(Constants.CONTEXT_LABEL_MAX_CHARS, true);

            // Same screen-to-navigator choice as for the labels, stored once for the badge checks
            // below.
            var pageNavigators = TargetScreen == VirtualDevice.DisplayTwo
                ? cloudHubService.Storage?.PageOneNavigators
                : cloudHubService.Storage?.PageTwoNavigators;

            // Only navigators that implement ICloudHubPageNavigatorBadge get badge text and yellow
            // background with white text. The others get empty badge text, and their badge colour
            // fields are left unassigned.
            if (pageNavigators?.Left is ICloudHubPageNavigatorBadge badgedLeftNavigator)
            {
                p.LeftBadgeText = badgedLeftNavigator.Badge.GetBytes(Constants.BADGE_MAX_CHARS, true);
                p.LeftBadgeBackgroundColor = CloudHubSettings.Colors[Color.YELLOW];
                p.LeftBadgeTextColor = CloudHubSettings.Colors[Color.WHITE];
            }
            else
            {
                p.LeftBadgeText = String.Empty.GetBytes(Constants.BADGE_MAX_CHARS, true);
            }
            // Same badge rule for the middle navigator.
            if (pageNavigators?.Middle is ICloudHubPageNavigatorBadge badgedMiddleNavigator)
            {
                p.MiddleBadgeText = badgedMiddleNavigator.Badge.GetBytes(Constants.BADGE_MAX_CHARS, true);
                p.MiddleBadgeBackgroundColor = CloudHubSettings.Colors[Color.YELLOW];
                p.MiddleBadgeTextColor = CloudHubSettings.Colors[Color.WHITE];
            }
            else
            {
                p.MiddleBadgeText = String.Empty.GetBytes(Constants.BADGE_MAX_CHARS, true);
            }
            // Same badge rule for the right navigator.
            if (pageNavigators?.Right is ICloudHubPageNavigatorBadge badgedRightNavigator)
            {
                p.RightBadgeText = badgedRightNavigator.Badge.GetBytes(Constants.BADGE_MAX_CHARS, true);
                p.RightBadgeBackgroundColor = CloudHubSettings.Colors[Color.YELLOW];
                p.RightBadgeTextColor = CloudHubSettings.Colors[Color.WHITE];
            }
            else
            {
                p.RightBadgeText = String.Empty.GetBytes(Constants.BADGE_MAX_CHARS, true);
            }

            return p;
        }
    }
}
