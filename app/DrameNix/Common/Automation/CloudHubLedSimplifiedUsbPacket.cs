/*
 * Holds one LED's color, blink color, blink rate, duty cycle and intensity, set by JSON
 * deserialization through the main constructor or copied from an LedDataUsbPacket.
 */
using Newtonsoft.Json;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Packets;
using System.Runtime.Serialization;

namespace DrameNix.Common.Automation
{
    [DataContract]
    public class CloudHubLedSimplifiedUsbPacket
    {
        [JsonConstructor]
        public CloudHubLedSimplifiedUsbPacket(uint color, uint blinkColor, byte blinkRate, byte dutyCycle, uint intensity)
        {
            Color = color;
            BlinkColor = blinkColor;
            BlinkRate = blinkRate;
            DutyCycle = dutyCycle;
            Intensity = intensity;
        }

        [DataMember]
        public uint Color { get; set; }

        [DataMember]
        public uint BlinkColor { get; set; }

        [DataMember]
        public byte BlinkRate { get; set; }

        [DataMember]
        public byte DutyCycle { get; set; }

        [DataMember]
        public uint Intensity { get; set; }

        /// <summary>
        /// Passes the packet's five fields to the main constructor, so both creation paths set the
        /// same properties.
        /// </summary>
        public CloudHubLedSimplifiedUsbPacket(LedDataUsbPacket usbPacket)
            : this(usbPacket.Color, usbPacket.BlinkColor, usbPacket.BlinkRate, usbPacket.DutyCycle, usbPacket.Intensity)
        {
        }

        /// <summary>
        /// Only the two colors are compared; BlinkRate and DutyCycle are ignored, so Color 5 with
        /// BlinkColor 5 and BlinkRate 10 gives false.
        /// </summary>
        public bool IsBlinking()
        {
            return Color != BlinkColor;
        }

        /// <summary>
        /// Converts the stored uint with ToCloudHubSettingsColor.
        /// </summary>
        public Color GetColor()
        {
            return Color.ToCloudHubSettingsColor();
        }

        public Color GetBlinkColor()
        {
            return BlinkColor.ToCloudHubSettingsColor();
        }
    }
}
