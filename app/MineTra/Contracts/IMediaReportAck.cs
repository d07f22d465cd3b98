/*
 * Holds CPU, memory, audio level and device level figures along with a timestamp.
 */
namespace MineTra.Contracts
{
    public interface IMediaReportAck
    {
        ulong Ts { get; set; }
        int Cpu { get; set; }
        int Mem { get; set; }
        /// <summary>
        /// Each level is unsigned 64-bit, like Ts.
        /// </summary>
        ulong AudioLvL1 { get; set; }
        ulong AudioLvL2 { get; set; }
        ulong AudioLvL3 { get; set; }
        ulong DeviceLvL1 { get; set; }
        ulong DeviceLvL2 { get; set; }
        ulong DeviceLvL3 { get; set; }
    }
}
