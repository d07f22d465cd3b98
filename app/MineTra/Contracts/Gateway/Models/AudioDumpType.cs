/*
 * Dump stages numbered 0 to 2 like C9DumpType, plus -1 for unknown.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public enum AudioDumpType
    {
        Unknow = -1,
        Encode = 0,
        Decode = 1,
        Mixing = 2
    }
}
