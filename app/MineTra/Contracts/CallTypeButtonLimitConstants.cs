/*
 * Holds a single integer limit constant of 128.
 */
namespace MineTra.Contracts
{
    public class CallTypeButtonLimitConstants
    {
        public const int FirmLineEnableShoutDownLimit = 128;
    }
}
