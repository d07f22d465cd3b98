/*
 * Flag values: eSdesSrtp256_80 is 3 (2|1), so HasFlag(eSdesSrtp) is true for both SRTP members.
 */
using System;

namespace DrameNix.Common.Pbx
{
    [Flags]
    public enum EncryptedCallType
    {
        eNoEncryption = 0,
        eSdesSrtp = 1,
        eSdesSrtp256_80 = 1 << 1 | eSdesSrtp
    }
}
