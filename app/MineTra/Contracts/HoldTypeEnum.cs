namespace MineTra.Contracts
{
    public enum HoldTypeEnum
    {
        /// <summary>
        /// Hold is 0 and HoldOff is last, so new hold kinds go before HoldOff only if every stored
        /// value is remapped.
        /// </summary>
        Hold,
        TransferHold,
        ConferenceHold,
        HoldOff,

        // Added from the callers: the gateway (015) names these same values so.
        NORMAL = HoldOff,
        eHoldNow = Hold
    }
}
