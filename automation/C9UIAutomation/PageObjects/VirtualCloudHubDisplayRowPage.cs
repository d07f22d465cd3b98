using System;
using C9UIAutomation.Elements;
using DrameNix.Common.Automation;
using Newtonsoft.Json;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// The VirtualCloudHubDisplayRowPage class is the main class to represent a record in a Shell Standard virtual device CloudHub display.
    /// </summary>
    public class VirtualCloudHubDisplayRowPage : VirtualCloudHubDisplayRowPageBase,
        IVirtualCloudHubDisplayRowPage
    {
        /// <summary>
        /// Display and Index are kept only to pass on to the button pages built in GetDuoRowButton,
        /// so a button page knows which display and row it belongs to.
        /// </summary>
        public VirtualCloudHubDisplayRowPage(IWindowElement windowElement, IElement element, VirtualCloudHubDisplay display, int index)
            : base(windowElement, element)
        {
            Display = display;
            Index = index;
        }

        private VirtualCloudHubDisplay Display { get; }

        private int Index { get; }

        /// <summary>
        /// Hides the base Type string and maps it to the row type enum, so callers comparing row
        /// types get the enum rather than the raw string.
        /// </summary>
        public new VirtualCloudHubDisplayRowType Type
        {
            get
            {
                return base.Type.ToVirtualCloudHubDisplayRowType();
            }
        }

        /// <summary>
        /// Get displaying icon type in the left icon container. <br/>
        /// <see cref="GetLeftIconElement"/> is internally called.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The left icon description. </returns>
        public VirtualCloudHubIconDescription GetLeftIconDescription()
        {
            // The UI exposes the icon as an integer in ItemStatus; int.Parse throws
            // FormatException if that status is empty or not a number, before any mapping to a
            // description.
            return ((Icon)int.Parse(GetLeftIconElement().ItemStatus)).ToVirtualCloudHubIconDescription();
        }

        /// <summary>
        /// Get displaying icon in the left icon container. <br/>
        /// </summary>
        ///
        /// <returns>   The left icon type. </returns>
        public VirtualCloudHubIconType GetLeftIconType()
        {
            return GetLeftIconDescription().IconType;
        }

        /// <summary>
        /// Get displaying icon in the right icon container.
        /// </summary>
        ///
        /// <returns>   The right icon description. </returns>
        public VirtualCloudHubIconDescription GetRightIconDescription()
        {
            // Same integer-in-ItemStatus rule as the left icon: a non-numeric status throws here
            // rather than returning an unknown icon.
            return ((Icon)int.Parse(GetRightIconElement().ItemStatus)).ToVirtualCloudHubIconDescription();
        }

        /// <summary>
        /// Get displaying icon type in the right icon container.
        /// </summary>
        ///
        /// <returns>   The right icon type. </returns>
        public VirtualCloudHubIconType GetRightIconType()
        {
            return GetRightIconDescription().IconType;
        }

        /// <summary>
        /// Value that indicates whether the call well row has mute icon in the right icon container.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when the row type is not a call well. </exception>
        public bool HasMuteIcon
        {
            get
            {
                // The row type check comes first, so a non call well row throws even when a right
                // icon happens to be on screen.
                if(!(this is IVirtualCloudHubDisplayRowCallWellPage))
                    throw new Exception("invalid row type");
                return GetRightIconDescription().IconType.ToString().EndsWith("Muted");
            }
        }

        /// <summary>
        /// Get simplified data packet. This packet is used for the button duo row and the call well row. <br/>
        /// <see cref="CloudHubDisplayRowSimplifiedUsbPacket"/>
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when the status of the
        ///                                                 button is not convertible into a
        ///                                                 button status object. </exception>
        ///
        /// <returns>   The USB packet.
        ///</returns>
        public CloudHubDisplayRowSimplifiedUsbPacket GetUsbPacket()
        {
            // Status is read as JSON; a JSON "null" status deserializes to null and is turned into
            // an exception, so callers never get a null packet.
            var result = JsonConvert.DeserializeObject<CloudHubDisplayRowSimplifiedUsbPacket>(Status);
            if (result == null)
                throw new Exception("Could not deserialized button status");
            return result;
        }

        /// <summary>
        /// Get simplified volume data packet.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when the status of the
        ///                                                 button is not convertible into a
        ///                                                 button status object. </exception>
        ///
        /// <returns>   The volume USB packet. </returns>
        public CloudHubDisplayRowSimplifiedVolumeUsbPacket GetVolumeUsbPacket()
        {
            // Volume rows carry a different packet shape, so their Status must be read with this
            // type rather than the button duo and call well packet.
            var result = JsonConvert.DeserializeObject<CloudHubDisplayRowSimplifiedVolumeUsbPacket>(Status);
            if (result == null)
                throw new Exception("Could not deserialized button status");
            return result;
        }

        /// <summary>
        /// Get background color of the button. <br/>
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The background color. </returns>
        public Color GetBackgroundColor()
        {
            // Order matters: duo rows are refused first, volume rows read the volume packet, and
            // every other row type falls through to the simplified packet.
            if (this is IVirtualCloudHubDisplayRowButtonDuoPage)
                throw new Exception("invalid row type");
            if (this is IVirtualCloudHubDisplayRowVolumeAdjustPage
                || this is IVirtualCloudHubDisplayRowVolumeRightPage)
                return GetVolumeUsbPacket().GetBackgroundColor();
            return GetUsbPacket().GetBackgroundColor();
        }

        /// <summary>
        /// Get text message color of the button. <br/>
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The text color. </returns>
        public Color GetTextColor()
        {
            // Same row type routing as GetBackgroundColor; a new volume row type must be added to
            // both checks or it would be parsed with the wrong packet type.
            if (this is IVirtualCloudHubDisplayRowButtonDuoPage)
                throw new Exception("invalid row type");
            if (this is IVirtualCloudHubDisplayRowVolumeAdjustPage
                || this is IVirtualCloudHubDisplayRowVolumeRightPage)
                return GetVolumeUsbPacket().GetTextColor();
            return GetUsbPacket().GetTextColor();
        }

        /// <summary>
        /// Gets display button page based on index specified.<br/>
        ///</summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when the Type of the row is
        ///                                                 not a duo button type. </exception>
        /// <param name="buttonStack">  The buttonStack index. Type: Left = 0, Right = 1. </param>
        ///
        /// <returns>   The display button page. </returns>
        public IVirtualCloudHubDisplayButtonPage GetDisplayButtonPage(VirtualCloudHubButtonStack buttonStack)
        {
            // Only duo rows own left and right buttons, so the check runs before any element
            // lookup.
            if (!(this is IVirtualCloudHubDisplayRowButtonDuoPage))
                throw new Exception("invalid row type");
            return GetDuoRowButton(buttonStack);
        }

        /// <summary>
        /// Gets the displaying left displaying button info in the row.<br/>
        /// This button does not support the call well.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when selected Row type is not a
        ///                                                 duo button type. </exception>
        ///
        /// <returns>   The left display button page. </returns>
        public IVirtualCloudHubDisplayButtonPage GetLeftDisplayButtonPage()
        {
            // The check repeats the one in GetDisplayButtonPage, so the exception is the same
            // whichever entry point is used.
            if (!(this is IVirtualCloudHubDisplayRowButtonDuoPage))
                throw new Exception("invalid row type");
            return GetDisplayButtonPage(VirtualCloudHubButtonStack.LeftButtonStack);
        }

        /// <summary>
        /// Gets the displaying right displaying button info in the row.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when selected Row type is not a
        ///                                                 duo button type. </exception>
        ///
        /// <returns>   The right display button page. </returns>
        public IVirtualCloudHubDisplayButtonPage GetRightDisplayButtonPage()
        {
            if (!(this is IVirtualCloudHubDisplayRowButtonDuoPage))
                throw new Exception("invalid row type");
            return GetDisplayButtonPage(VirtualCloudHubButtonStack.RightButtonStack);
        }

        /// <summary>
        /// Gets label of the call well 
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The label text. </returns>
        public string GetLabelText()
        {
            // Both full and simple call well rows have a label, unlike the info texts below, which
            // only full call well rows accept.
            if (!(this is IVirtualCloudHubDisplayRowCallWellPage) && ! (this is IVirtualCloudHubDisplayRowSimpleCallWellPage))
                throw new Exception("invalid row type");
            return GetCallWellLabelTextElement().Text;
        }

        /// <summary>
        /// Gets information 1 of the callwell. 
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The information one text. </returns>
        public string GetInfoOneText()
        {
            // Only full call well rows have info text elements; simple call wells throw here even
            // though GetLabelText accepts them.
            if (!(this is IVirtualCloudHubDisplayRowCallWellPage))
                throw new Exception("invalid row type");
            return GetCallWellInfoOneTextElement().Text;
        }

        /// <summary>
        /// Gets information 2 of the callwell.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The information two text. </returns>
        public string GetInfoTwoText()
        {
            if (!(this is IVirtualCloudHubDisplayRowCallWellPage))
                throw new Exception("invalid row type");
            return GetCallWellInfoTwoTextElement().Text;
        }

        /// <summary>
        /// Gets information 3 of the callwell.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        ///
        /// <returns>   The information three text. </returns>
        public string GetInfoThreeText()
        {
            if (!(this is IVirtualCloudHubDisplayRowCallWellPage))
                throw new Exception("invalid row type");
            return GetCallWellInfoThreeTextElement().Text;
        }

        /// <summary>
        /// Gets the volume status of the button that touched and adjusted the volume in the current row.<br/>
        /// When the current row is volume adjust type or volume right type, available button is only volume button.
        /// </summary>
        ///
        /// <exception cref="NotFoundOnScreenException">    Thrown when a not found on screen error
        ///                                                 condition occurs. </exception>
        /// <exception cref="Exception">                    Thrown when the current row is not a
        ///                                                 volume type like adjust or right. </exception>
        ///
        /// <returns>   The volume level. </returns>
        public uint GetVolumeLevel()
        {
            // Only volume adjust and volume right rows carry a volume level; every other row type
            // reaches the throw below.
            if (this is IVirtualCloudHubDisplayRowVolumeAdjustPage
                || this is IVirtualCloudHubDisplayRowVolumeRightPage)
                return GetVolumeUsbPacket().VolumeLevel;

            throw new System.Exception("Invalid Row type");
        }

        #region internal members

        /// <summary>
        /// Builds the concrete button page that matches the button type shown in the given stack,
        /// passing on this row's display and index.
        /// </summary>
        internal IVirtualCloudHubDisplayButtonPage GetDuoRowButton(VirtualCloudHubButtonStack buttonStack)
        {
            var buttonBase = GetDisplayButtonPageBase(buttonStack);

            // The base page is looked up a second time here, so the type switched on is read from
            // a fresh lookup rather than from buttonBase.
            switch (GetDisplayButtonPageBase(buttonStack).Type.ToVirtualCloudHubDisplayButtonType())
            {
                case VirtualCloudHubDisplayButtonType.SimpleButton:
                    return new VirtualCloudHubDisplayButtonSimplePage(WindowElement, buttonBase.Element, Display,
                        Index, buttonStack);
                case VirtualCloudHubDisplayButtonType.StandardButton:
                    return new VirtualCloudHubDisplayButtonStandardPage(WindowElement, buttonBase.Element, Display,
                        Index, buttonStack);
                case VirtualCloudHubDisplayButtonType.Clear:
                    return new VirtualCloudHubDisplayButtonClearPage(WindowElement, buttonBase.Element, Display, Index,
                        buttonStack);
                case VirtualCloudHubDisplayButtonType.HistoryButton:
                    return new VirtualCloudHubDisplayButtonHistoryPage(WindowElement, buttonBase.Element, Display,
                        Index, buttonStack);
                case VirtualCloudHubDisplayButtonType.Empty:
                    return new VirtualCloudHubDisplayButtonEmptyPage(WindowElement, buttonBase.Element, Display,
                        Index, buttonStack);
                default:
                    // A button type with no page class lands here; adding a new button type needs
                    // a case above.
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion
    }
}
