namespace MineTra.Contracts
{
    public enum C9BitrateCtrlMode
    {
        /// <summary>
        /// C9_USE_DEFAULT is 0, the value a zero-initialised field holds.
        /// </summary>
        C9_USE_DEFAULT,
        C9_AUTO_ESTIMATE,        
    }
}
