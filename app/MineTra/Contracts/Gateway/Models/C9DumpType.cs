/*
 * Encode, decode and mix dump stages, numbered like AudioDumpType's matching members.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public enum C9DumpType
    {
        C9_dump_enc=0,
        C9_dump_dec=1,
        C9_dump_mix=2
    }
}
