/*
 * Four data-contract classes each keep a reduced snapshot of a display packet: colours as raw
 * uint, plus a volume level or blink settings for the types that have them. Each class has a
 * [JsonConstructor] that takes the raw values. Its other constructors copy the matching members
 * from one packet type and chain into that constructor, so fields are assigned in one place.
 * Colour getters convert the stored uint with ToCloudHubSettingsColor each time they are called.
 * The classes share no state and do not reference one another.
 */
using System.Runtime.Serialization;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using Newtonsoft.Json;


namespace DrameNix.Common.Automation
{
    /// <summary>
    /// Keeps only the row colours from any of the three packet types so that they can be serialized
    /// and compared.
    /// </summary>
    [DataContract]
    public class CloudHubDisplayRowSimplifiedUsbPacket
    {
        /// <summary>
        /// Json.NET builds the object through this constructor, matching JSON fields to parameters
        /// by name.
        /// </summary>
        [JsonConstructor]
        public CloudHubDisplayRowSimplifiedUsbPacket(uint backgroundColor, uint textColor)
        {
            // Every other constructor of this class chains here, so this is the only place the two
            // fields are first set.
            BackgroundColor = backgroundColor;
            TextColor = textColor;
        }

        /// <summary>
        /// Only the background and text colours are taken from the row packet; no other member of
        /// it is kept.
        /// </summary>
        public CloudHubDisplayRowSimplifiedUsbPacket(RowUsbPacket usbPacket): this(usbPacket.BackgroundColor, usbPacket.TextColor)
        {
        }

        public CloudHubDisplayRowSimplifiedUsbPacket(SimpleCallWellUsbPacket usbPacket) : this(usbPacket.BackgroundColor, usbPacket.TextColor)
        {
        }

        /// <summary>
        /// A volume packet mapped to this class loses its volume level;
        /// CloudHubDisplayRowSimplifiedVolumeUsbPacket keeps it.
        /// </summary>
        public CloudHubDisplayRowSimplifiedUsbPacket(VolumeUsbPacket usbPacket) : this(usbPacket.BackgroundColor, usbPacket.TextColor)
        {
        }

        /// <summary>
        /// Because the class carries [DataContract], only members marked [DataMember] are
        /// serialized. Json.NET also switches to opt-in membership for such classes, so an unmarked
        /// property would be skipped.
        /// </summary>
        [DataMember]
        public uint BackgroundColor { get; set; }

        [DataMember]
        public uint TextColor { get; set; }

        /// <summary>
        /// Colours are stored as raw uint and converted to a Color only on request.
        /// </summary>
        public Color GetBackgroundColor()
        {
            // Nothing is cached, so changing BackgroundColor after construction changes what this
            // returns.
            return BackgroundColor.ToCloudHubSettingsColor();
        }

        public Color GetTextColor()
        {
            return TextColor.ToCloudHubSettingsColor();
        }
    }

    [DataContract]
    public class CloudHubDisplayRowSimplifiedVolumeUsbPacket
    {
        [JsonConstructor]
        public CloudHubDisplayRowSimplifiedVolumeUsbPacket(uint backgroundColor, uint textColor, uint volumeLevel)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            VolumeLevel = volumeLevel;
        }

        /// <summary>
        /// The volume level is cast to uint, so the source packet's level must not be negative.
        /// </summary>
        public CloudHubDisplayRowSimplifiedVolumeUsbPacket(VolumeUsbPacket usbPacket): this(usbPacket.BackgroundColor, usbPacket.TextColor, (uint)usbPacket.VolumeLevel)
        {
            
        }

        [DataMember]
        public uint BackgroundColor { get; set; }

        [DataMember]
        public uint TextColor { get; set; }

        /// <summary>
        /// No range check is made here, so any uint value, including zero, is accepted and
        /// round-trips.
        /// </summary>
        [DataMember]
        public uint VolumeLevel { get; set; }

        public Color GetBackgroundColor()
        {
            return BackgroundColor.ToCloudHubSettingsColor();
        }

        public Color GetTextColor()
        {
            return TextColor.ToCloudHubSettingsColor();
        }
    }

    [DataContract]
    public class CloudHubDisplayButtonSimplifiedUsbPacket
    {
        [JsonConstructor]
        public CloudHubDisplayButtonSimplifiedUsbPacket(uint backgroundColor, uint textColor, uint borderColor)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            // BorderColor is what button snapshots hold beyond the row snapshot.
            BorderColor = borderColor;
        }

        /// <summary>
        /// A history button maps to the non-blinking snapshot, so any blink settings it may have
        /// are not recorded.
        /// </summary>
        public CloudHubDisplayButtonSimplifiedUsbPacket(HistoryButtonUsbPacket usbPacket): this(usbPacket.BackgroundColor, usbPacket.TextColor, usbPacket.BorderColor) 
        {
        }

        [DataMember]
        public uint BackgroundColor { get; set; }

        [DataMember]
        public uint TextColor { get; set; }

        [DataMember]
        public uint BorderColor { get; set; }

        public Color GetBackgroundColor()
        {
            return BackgroundColor.ToCloudHubSettingsColor();
        }

        public Color GetTextColor()
        {
            return TextColor.ToCloudHubSettingsColor();
        }

        public Color GetBorderColor()
        {
            return BorderColor.ToCloudHubSettingsColor();
        }
    }

    /// <summary>
    /// Button colour snapshot that also keeps the blink rate and the alternate blink background
    /// colour.
    /// </summary>
    [DataContract]
    public class CloudHubDisplayBlinkingButtonSimplifiedUsbPacket
    {
        [JsonConstructor]
        public CloudHubDisplayBlinkingButtonSimplifiedUsbPacket(uint backgroundColor, uint textColor, uint borderColor, byte blinkRateHz, uint blinkBackgroundColor)
        {
            BackgroundColor = backgroundColor;
            TextColor = textColor;
            BorderColor = borderColor;
            // BlinkRateHz is a byte, so the stored rate is limited to 0 through 255.
            BlinkRateHz = blinkRateHz;
            BlinkBackgroundColor = blinkBackgroundColor;
        }

        public CloudHubDisplayBlinkingButtonSimplifiedUsbPacket(ButtonUsbPacket usbPacket) : this(usbPacket.BackgroundColor, usbPacket.TextColor, usbPacket.BorderColor, usbPacket.BlinkRateHz, usbPacket.BlinkBackgroundColor)
        {
        }

        /// <summary>
        /// ButtonSimpleUsbPacket is copied exactly like ButtonUsbPacket, so both map to the same
        /// five values.
        /// </summary>
        public CloudHubDisplayBlinkingButtonSimplifiedUsbPacket(ButtonSimpleUsbPacket usbPacket) : this(usbPacket.BackgroundColor, usbPacket.TextColor, usbPacket.BorderColor, usbPacket.BlinkRateHz, usbPacket.BlinkBackgroundColor)
        {
        }

        [DataMember]
        public uint BackgroundColor { get; set; }

        [DataMember]
        public uint TextColor { get; set; }

        [DataMember]
        public uint BorderColor { get; set; }

        [DataMember]
        public byte BlinkRateHz { get; set; }

        [DataMember]
        public uint BlinkBackgroundColor { get; set; }

        /// <summary>
        /// Returns true exactly when the background colour differs from the blink background colour;
        /// BlinkRateHz is not considered.
        /// </summary>
        public bool IsBlinking()
        {
            // For example, with both colours equal to 7 and BlinkRateHz set to 2, this returns
            // false. With colours 7 and 9 and BlinkRateHz set to 0, it returns true.
            return BackgroundColor != BlinkBackgroundColor;
        }

        public Color GetBackgroundColor()
        {
            return BackgroundColor.ToCloudHubSettingsColor();
        }

        public Color GetTextColor()
        {
            return TextColor.ToCloudHubSettingsColor();
        }

        public Color GetBorderColor()
        {
            return BorderColor.ToCloudHubSettingsColor();
        }

        public Color GetBlinkBackgroundColor()
        {
            // This goes through the same conversion as the other getters, so the two blink-phase
            // colours can be compared as Color values.
            return BlinkBackgroundColor.ToCloudHubSettingsColor();
        }
    }
}
