    /*
     * Holds one constant: a maximum label character count of 32.
     */
    namespace QuabeVia.Components.CallWell
{
    public static class CallWellConstants
    {
        public const int MAX_COUNT_CHARACTERS_IN_LABEL = 32;
    }
}
