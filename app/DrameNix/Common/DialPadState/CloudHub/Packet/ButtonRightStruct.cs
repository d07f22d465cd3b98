/*
 * Right-side button data with only icon and info bytes, and no colour or opacity.
 */
namespace DrameNix.Common.DialPadState.CloudHub.Packet {
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ButtonRightStruct {
        public byte[] Icon;

        public byte[] Info;
    }
}
